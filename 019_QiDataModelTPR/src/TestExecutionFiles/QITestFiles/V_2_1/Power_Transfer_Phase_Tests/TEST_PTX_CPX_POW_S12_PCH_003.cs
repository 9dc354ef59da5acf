/*
 * Runs and evaluates a power transfer test. ExecuteTestcase drives the tester through a ping with
 * coil type 12 and the resistive load switched on, waits for valid messages, and stores one
 * snapshot of the captured traffic in qIvalidationhelpers. ValidateTest passes the first stored
 * helper to ValidateSubTest. ValidateSubTest finds a power transfer phase that carries a Control
 * Error of -60 and checks the SRQ/PCH packet in the digital ping phase before it. It then waits
 * for the load assertion and the voltage regulation mode that follows it, and measures rectified
 * voltage around the first five -60 Control Error packets after that point. Every check becomes a
 * child result of the passed QITestResult, and the voltages are also appended to
 * testCase.m_MeasurementObj.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.QITestFiles;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Power_Transfer_Phase_Tests;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S12_PCH_003 : TCExecutionAbstract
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
            bool FailFlag = false;
            // The service is started before the selection check and stopped at the end in every
            // case, so the start and stop calls stay paired even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // For an unselected test, nothing is sent to the tester and no helper is added here.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                ObjComm.StartTestCase_V_1_3(54, CoilType.Type12, SectionID.Section2_2_9, false, true, null, false, -1, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ResistiveLoadSwitching(true);
                ObjComm.Pol_UserInteractions(TestAction.COMEXIT, CoilType.Type1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PINGSENT, CoilType.Type12, true, true);
                // Wait for 10 seconds for Valid messages to be captured
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Takes a single snapshot of the updated messages, tagged with no compliance
                // subtest and coil type 12. ValidateTest reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.Type12));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return FailFlag;
        }

        public override bool ValidateTest()
        {
            bool FailFlag = false;
            // With no captured snapshot, the whole test is marked INCOMPLETE and no sub-checks
            // run.
            if (qIvalidationhelpers.Count > 0)
            {
                FailFlag = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's current TestResult back to UpdateTestResult after
                // ValidateSubTest has added its child results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult( TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }            
            
            return FailFlag;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool FailFlag = false;
            try
            {
                #region Test Details
                // The trailing numbers are ordinals for the result entries. Ordinals 3, 4 and 8
                // are used by the per-packet results created inside the measurement loop.
                QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CE/-60 Packets", 2);
                QITestResult s_SRQ_PCH_Data_PacketTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PCH packet", 5);
                QITestResult s_Configuartion_PacketTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration packet", 6);
                QITestResult sMeasureT_intervalTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_interval ", 7);
                #endregion

                List<QIMsg> _basketqiMsgs = null;

                // Looks for a power transfer phase containing a Control_Error message whose
                // decoded CE value is -60. If none exists, the branch at the end marks itest1
                // INCOMPLETE.
                var CEControlErrorphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Control_Error, -60, MsgDecodedEnum.CEValues, false);
                if (CEControlErrorphase != null)
                {
                    // Searches for the digital ping phase that precedes the found phase, starting
                    // from that phase's index.
                    var PC = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Digital_Ping_Phase, CEControlErrorphase.index);
                    if (PC != null)
                    {
                        // Picks the last SRQ/PCH data packet in the ping phase that matches
                        // msgLegacyMode with value 7. If none is found, that check is INCOMPLETE,
                        // but validation still continues to the regulation checks.
                        var lastMsg = ObjComm.objhelper.GetExpectedLastQIMessage(PC.qIMsgs, MsgType.SRQ_PCH_Data_Packet, MsgDecodedEnum.msgLegacyMode, 7);
                        if (lastMsg != null)
                        {
                            // Specific Test SRQ/PCH Latching/Analog Pings
                            ObjComm.objhelper.VerifySpecificRequest_V2_1(s_SRQ_PCH_Data_PacketTest, lastMsg, 7, 100);
                            qITest.AddTest(s_SRQ_PCH_Data_PacketTest, true);
                        }
                        else
                        {
                            s_SRQ_PCH_Data_PacketTest.UpdateTestResult( TestResult.INCOMPLETE);
                            s_SRQ_PCH_Data_PacketTest.UpdateTestDesc("Tester failed to send SRQ/pch data packet");
                            qITest.AddTest(s_SRQ_PCH_Data_PacketTest, true);

                        }

                        // Fetches the firmware assertion for the electronic load value 8.7, with
                        // argument 2. When it is absent, itest1 becomes INCOMPLETE and no voltage
                        // is measured.
                        AssersionMsg TPRableToRegulate = ObjComm.objhelper.getEloadValue(qIvalidationhelper.FWassersionMsgs, 8.7, 2);
                        // The basket defaults to all captured messages and is narrowed only when a
                        // regulation-mode assertion is found.
                        _basketqiMsgs = qIvalidationhelper.qIMsgs;
                        if (TPRableToRegulate != null)
                        {
                            // List.Find returns the first VoltageRegulationMode assertion in list
                            // order that starts strictly after the load assertion.
                            var VoltageRegulationAfter87R = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.VoltageRegulationMode && x.dStartTime > TPRableToRegulate.dStartTime);
                            if (VoltageRegulationAfter87R != null)
                            {
                                // Only messages that start after regulation began are measured, so
                                // -60 packets sent before the receiver regulated are ignored.
                                _basketqiMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime > VoltageRegulationAfter87R.dStartTime);

                                itest1.UpdateTestResult( TestResult.PASS);
                                qITest.AddTest(itest1, true);
                                List<MsgType> phasefailTypes = new List<MsgType>();

                                //require segment list to be empty to avoid duplicates coming in
                                var allQiMsgs = ObjComm.objhelper.GetQImsgSequencefromList(CEControlErrorphase.qIMsgs, new List<MsgType>
                                { MsgType.Control_Error, MsgType.Control_Error }, out phasefailTypes);
                                // Collects -60 Control Error packets from the basket, starting
                                // from the index of the first captured message, with 5 as the
                                // count argument.
                                var ct = ObjComm.objhelper.GetCEMsgswithExpectedValues(_basketqiMsgs, qIvalidationhelper.qIMsgs[0].iMsgInd, new List<int> { -60 }, 5);
                                // Five or more packets pass. Fewer leave the result INCOMPLETE,
                                // but the description still reports the count, for example "Tester
                                // sent 3 CE packets with -60 value".
                                if (ct.Count >= 5)
                                {
                                    s_Configuartion_PacketTest.UpdateTestResult( TestResult.PASS);
                                    // Maps the result to the first matching packet's index and to
                                    // the time span from the first to the last matching packet.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(s_Configuartion_PacketTest, ct.First().GlobalPktIndex, ct.First().dStartTime, ct.Last().dStartTime);
                                }
                                else
                                    s_Configuartion_PacketTest.UpdateTestResult( TestResult.INCOMPLETE);
                                s_Configuartion_PacketTest.UpdateTestDesc($"Tester sent {ct.Count.ToString()} CE packets with -60 value");
                                qITest.AddTest(s_Configuartion_PacketTest, true);

                                // loopint and ctr are always incremented together. ctr ends the
                                // scan after five measurements, and loopint numbers the labels,
                                // such as Uro1 through Uro5.
                                int loopint = 0;
                                int ctr = 0;
                                for (int i = 0; i < _basketqiMsgs.Count; i++)
                                {
                                    // Stops after five measurements of -60 packets.
                                    if (ctr == 5)
                                        break;
                                    var ier = ObjComm.objhelper.GetQIdecodedElement(_basketqiMsgs[i].iMsgElements, MsgDecodedEnum.CEValues);
                                    // Messages without a CE value element yield null through the
                                    // null-conditional, so the comparison is false and they are
                                    // skipped.
                                    if (ier?.DecodedVal == -60)
                                    {
                                        loopint++;
                                        ctr++;
                                        // Uro is the average rectified voltage in a 0.0001 window
                                        // that begins 0.01 before the packet starts, so it
                                        // reflects the level before the packet could act.
                                        var avgValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, _basketqiMsgs[i].dStartTime - 0.01, 0.0001);
                                        // Vro is sampled the same way, but 0.0995 after the packet
                                        // stops, giving the level after the -60 request has had
                                        // time to take effect.
                                        var avgValueToomnter = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, _basketqiMsgs[i].dStopTime + 0.0995, 0.0001);
                                        #region Test Details
                                        QITestResult ControlError = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure Voltage Uro{loopint}", 3);
                                        QITestResult ControlErrorRange = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify the Voltage difference Uro{loopint} - Vro{loopint}", 4);
                                        QITestResult ControlErrorRangeTestomnter = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure Voltage Vro{loopint}", 8);
                                        #endregion
                                        ControlError.UpdateTestResult( TestResult.PASS);
                                        ControlError.UpdateTestDesc($"Measured Uro{loopint} is {avgValue.FormatVolt()} at {(_basketqiMsgs[i].dStartTime - 0.01).FormatTime()}");
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(ControlError, _basketqiMsgs[i].GlobalPktIndex, _basketqiMsgs[i].dStartTime - 0.01, _basketqiMsgs[i].dStartTime - 0.009);
                                        // Stored in millivolts by multiplying by 1000; for
                                        // example, 5.123 V is recorded as 5123.
                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.PTx_ControlPacket_RegulationPointVoltage, (_basketqiMsgs[i]?.dStartTime - 0.01).ToString(), avgValue * 1000, Measurement_Unit.Volt, Measurement_Unit_Prefix.Milli));

                                        ControlErrorRangeTestomnter.UpdateTestResult( TestResult.PASS);
                                        ControlErrorRangeTestomnter.UpdateTestDesc($"Measured Vro{loopint} is {avgValueToomnter.FormatVolt()} at {(_basketqiMsgs[i].dStopTime + 0.0995).FormatTime()}");
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(ControlErrorRangeTestomnter, _basketqiMsgs[i].GlobalPktIndex, _basketqiMsgs[i].dStopTime + 0.0995, _basketqiMsgs[i].dStopTime + 0.0996);
                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.PTx_ControlPacket_RectifierVoltage, (_basketqiMsgs[i]?.dStartTime + 0.0995).ToString(), avgValueToomnter * 1000, Measurement_Unit.Volt, Measurement_Unit_Prefix.Milli));

                                        // Both averages are rounded to three decimals before
                                        // subtracting. For example, Uro 5.1234 and Vro 5.0496 give
                                        // 5.123 - 5.050 = 0.073, which passes and is stored as 73.
                                        double diff = Math.Abs(Math.Round(avgValue, 3) - Math.Round(avgValueToomnter, 3));
                                        // The comparison is strict, so a difference of exactly 0.1
                                        // still passes.
                                        if (diff > 0.1)
                                            ControlErrorRange.UpdateTestResult( TestResult.FAIL);
                                        else
                                            ControlErrorRange.UpdateTestResult( TestResult.PASS);
                                        ControlErrorRange.UpdateTestDesc($"Measured Voltage difference Uro{loopint} - Vro{loopint} is {(diff * 1000).FormatVolt(Units.microV)}");
                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Vdiff, (_basketqiMsgs[i]?.dStartTime + 0.0995).ToString(), diff * 1000, Measurement_Unit.Volt, Measurement_Unit_Prefix.Milli));

                                        // Results are added in the order Uro, Vro, then the
                                        // difference check.
                                        qITest.AddTest(ControlError, true);
                                        qITest.AddTest(ControlErrorRangeTestomnter, true);

                                        qITest.AddTest(ControlErrorRange, true);
                                    }
                                }                                
                            }
                            else
                            {
                                // A missing regulation-mode assertion and a missing load assertion
                                // (below) produce the same INCOMPLETE text.
                                itest1.UpdateTestResult( TestResult.INCOMPLETE);
                                itest1.UpdateTestDesc("TPR unable to regulate the power level to its target operating point.");
                                qITest.AddTest(itest1, true);
                            }
                        }
                        else
                        {
                            itest1.UpdateTestResult( TestResult.INCOMPLETE);
                            itest1.UpdateTestDesc("TPR unable to regulate the power level to its target operating point.");
                            qITest.AddTest(itest1, true);
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult( TestResult.INCOMPLETE);
                        itest1.UpdateTestDesc("BSUT could not enter into Negotiation Phase, verify setup and rerun");
                        qITest.AddTest(itest1, true);
                    }
                }
                else
                {
                    itest1.UpdateTestResult( TestResult.INCOMPLETE);
                    itest1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with CE -60.");
                    qITest.AddTest(itest1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Child results added before the throw stay in qITest,
                // and FailFlag is returned as it stands.
                FWAppObj.FWHost.WriteToDebugLogger( DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex?.ToString());
            }

            return FailFlag;
        }

        /// <summary>
        /// Builds the status message that waitforvalidMsgs uses while waiting. It has one element,
        /// keyed on MsgType.Configuration with decoded IPktType, and carries the text to show
        /// before and after that packet arrives.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> qimsgSumary = new List<StatusMessageElement>();
            StatusMessageElement qistsmsg1 = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.IPktType);
            qistsmsg1.strReceivedExpData = "Tester sent Control Error data packet.";
            qistsmsg1.strNotreceivedExpData = "Tester yet to send Control Error data packet, please adjust the coil!";
            qimsgSumary.Add(qistsmsg1);

            return new StatusMessage(qimsgSumary);
        }
    }
}
