/*
 * Drives one power transfer test with the resistive load switched on, then judges the captured Qi
 * traffic. ExecuteTestcase starts the service, runs the setup and placement prompts, waits for the
 * packets listed by AddStatusMsgs and stores the captured messages in a QIvalidationhelper.
 * ValidateTest later hands the first stored helper to ValidateSubTest. ValidateSubTest finds the
 * Power Transfer phase that holds CE −60 packets and trims it to the part after a
 * voltage-regulation marker. It then measures the voltage just before and just after up to five CE
 * −60 packets, and checks the PCH and configuration packets of the preceding ping phase, adding
 * each check as a QITestResult row.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// ExecuteTestcase fills qIvalidationhelpers and ValidateTest reads it, so ExecuteTestcase must
    /// run first for there to be anything to validate.
    /// </summary>
    class TEST_PTX_CPX_POW_S12_PCH_002 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bResult = false;

            // The service starts before the selection check, so the Stop_Service call at the end
            // pairs with it whether or not the test case is selected.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil type is used for placement and for the validation helper built at
                // the end of the selected block.
                CoilType Coiltype = CoilType.SPECIFICATION_LESSTHAN_V1_3;

                #region Start_TestCase

                ObjComm.StartTestCase_V_1_3(22, Coiltype, SectionID.Power_Transfer_Phase, false, true);

                #endregion

                #region User Interactions

                // The load is switched on before the user prompts; the matching switch-off sits
                // outside the selected block.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ResistiveLoadSwitching(true);

                // The distance step passes the coil type literally instead of Coiltype; here both
                // hold the same value.
                ObjComm.Pol_UserInteractions(TestAction.SET_DISTANCE_3_5_MM, CoilType.SPECIFICATION_LESSTHAN_V1_3, true);

                ObjComm.Pol_UserInteractions(TestAction.PLACE_SPECIFIC_RP_INTHE_CENTER, Coiltype, true);

                #endregion

                #region Packet Captures

                // The return value of the wait is not checked, so the captured messages are
                // collected below whatever the outcome of the wait.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                #endregion

                #region Collect Data or Results

                // One helper is added per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PingPhaseCrankingPCH24_pinging, Coiltype));

                #endregion
            }

            // This runs even for a deselected test case, so the load is always commanded off
            // before the service stops.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ResistiveLoadSwitching(false);

            ObjComm.Stop_Service(testCase.TestId);

            return bResult;
        }

        public override bool ValidateTest()
        {
            bool bResult = false;

            // An empty list, as after a run where the case was not selected, is reported as
            // NOT_RUN with a setup hint instead of being validated.
            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Writes the result the object already holds back through UpdateTestResult after
                // the sub-test rows have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return bResult;
        }

        /// <summary>
        /// Get Expected Packets from List of Packets Captured
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            try
            {
                #region QiResults

                // V1, V2, V6, V7 and V8 are created once here; V3 to V5 are created anew for each
                // measured CE −60 packet.
                QITestResult qIRes_V1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", (int)QIResultsTableIndexTPR.Setup_Conditions);
                QITestResult qIRes_V2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CE/-60 Packets", (int)QIResultsTableIndexTPR.Power_Transfer_Phase);
                QITestResult qIRes_V3 = null;
                QITestResult qIRes_V4 = null;
                QITestResult qIRes_V5 = null;
                QITestResult qIRes_V6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PCH packet", (int)QIResultsTableIndexTPR.Verify_PTx_Request_for_CE);
                QITestResult qIRes_V7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration packet", (int)QIResultsTableIndexTPR.Verify_PRx_CE_Responses);
                QITestResult qIRes_V8 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_interval ", (int)QIResultsTableIndexTPR.Ping_Existence);
                #endregion

                #region VariableInitilization

                double dstart, dstop;

                #endregion

                // Finds the Power Transfer phase whose messages include a Control Error of −60;
                // null means no such phase, and only V1 is reported, as NOT_RUN.
                var listOfTargetPhaseFromList = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Control_Error, -60);
                if (listOfTargetPhaseFromList != null)
                {
                    //Find out Voltage Regulation Packets
                    var VoltageRegulation_Res = ObjComm.objhelper.getEloadValue(qIvalidationhelper.FWassersionMsgs, 3.5, 2);
                    // Starts as the whole phase and is narrowed only once the regulation marker is
                    // found.
                    var listOfQiMsgs = listOfTargetPhaseFromList.qIMsgs;
                    if (VoltageRegulation_Res != null)
                    {
                        // Takes the first 0xFFB message after the reference found above; its start
                        // time becomes the cut-off for the CE packets checked below.
                        var VoltageRegulationAfter35R = qIvalidationhelper.FWassersionMsgs.Find(x => ((int)x.msgType == 0xFFB && x.dStartTime > VoltageRegulation_Res.dStartTime));
                        if (VoltageRegulationAfter35R != null)
                        {
                            //Filter Packets after Voltage Regulation
                            listOfQiMsgs = listOfTargetPhaseFromList.qIMsgs.FindAll(x => x.dStartTime > VoltageRegulationAfter35R.dStartTime);

                            // Finding the cut-off is what counts as the setup condition being met.
                            qIRes_V1.UpdateTestResult(TestResult.PASS);
                            qITest.AddTest(qIRes_V1, true);

                            List<MsgType> SequenceOfMsgsType = new List<MsgType>();
                            // The interval check works on the whole phase list, not on the list
                            // trimmed at the cut-off.
                            List<QiDataResultsModel.CL_QIMsg> SequenceOfMsgs = ObjComm.objhelper.GetQImsgSequencefromList(listOfTargetPhaseFromList.qIMsgs, new List<MsgType>() { MsgType.Control_Error, MsgType.Control_Error }, out SequenceOfMsgsType);
                            // Two packets are needed to measure an interval; with fewer, V8 is
                            // NOT_RUN with an explanatory text.
                            if (SequenceOfMsgs.Count > 1)
                            {
                                ObjComm.objhelper.validateTimingbetweenMsgs(qIRes_V8, SequenceOfMsgs.ElementAt(0), SequenceOfMsgs.ElementAt(1), Convert.ToDouble(0.35), true, 0.1);
                            }
                            else
                            {
                                qIRes_V8.UpdateTestResult(TestResult.NOT_RUN);
                                qIRes_V8.UpdateTestDesc("TPR unable to send atleast 2 CE packets");
                            }
                            qITest.AddTest(qIRes_V8, true);

                            #region Voltage Regulation Acheived

                            //Find Packet Sequence CE -60
                            var Ce_Values = ObjComm.objhelper.GetCEMsgswithExpectedValues(listOfQiMsgs, listOfTargetPhaseFromList.qIMsgs[0].iMsgInd, new List<int>() { -60 }, 5);

                            // Five or more CE −60 packets after the cut-off pass, and the row then
                            // spans from the first to the last one found. Fewer leave V2 NOT_RUN,
                            // but the description still reports the count, for example "Tester
                            // sent 3 CE packets with -60 value".
                            if (Ce_Values.Count >= 5)
                            {
                                qIRes_V2.UpdateTestResult(TestResult.PASS);

                                ModuleHelperTPR.Map_TestResult_Index_Timing(qIRes_V2, Ce_Values.First().GlobalPktIndex, Ce_Values.First().dStartTime, Ce_Values.Last().dStartTime);
                            }
                            else
                                qIRes_V2.UpdateTestResult(TestResult.NOT_RUN);


                            qIRes_V2.UpdateTestDesc("Tester sent " + Ce_Values.Count + " CE packets with -60 value");


                            qITest.AddTest(qIRes_V2, true);

                            #region Verify Uro and Vro

                            // Counts matched CE −60 packets and stops the scan after the fifth, so
                            // at most five Uro, Vro and difference triples are reported.
                            int Uro_Vro_Index = 0;

                            for (int i = 0; i < listOfQiMsgs.Count; i++)
                            {
                                if (Uro_Vro_Index == 5)
                                    break;

                                var Res = ObjComm.objhelper.GetQIdecodedElement(listOfQiMsgs[i].iMsgElements, MsgDecodedEnum.Control_Error_Value);

                                // A packet with no decoded Control Error value yields null here
                                // and is skipped without counting.
                                if (Res?.DecodedVal == -60)
                                {
                                    Uro_Vro_Index++;

                                    // Uro is the averaged reading 0.01 s before the packet starts
                                    // and Vro the one 0.0995 s after it ends; both are in volts
                                    // and are stored below as millivolts.
                                    dstart = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, listOfQiMsgs[i].dStartTime - 0.01, 0.0001);

                                    dstop = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, listOfQiMsgs[i].dStopTime + 0.0995, 0.0001);

                                    #region QIResults

                                    qIRes_V3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure Voltage Uro" + Uro_Vro_Index, (int)QIResultsTableIndexTPR.Verify_Control_Error_Packet);
                                    qIRes_V4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Voltage difference Uro" + Uro_Vro_Index + " - Vro" + Uro_Vro_Index, (int)QIResultsTableIndexTPR.Ping_Duration);
                                    qIRes_V5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure Voltage Vro" + Uro_Vro_Index, (int)QIResultsTableIndexTPR.Verify_PRx_Response_for_CE);

                                    #endregion


                                    #region Uro

                                    // Uro and Vro rows always pass once measured; only the
                                    // difference row can fail.
                                    qIRes_V3.UpdateTestResult(TestResult.PASS);

                                    qIRes_V3.UpdateTestDesc("Measured Uro" + Uro_Vro_Index + " is " + StaticHelpers.FormatVolt(dstart, Units.BASE_UNITS) + " at " + StaticHelpers.FormatTime(listOfQiMsgs[i].dStartTime - 0.01, Units.BASE_UNITS));

                                    // The Uro row maps to a 1 ms window, from 0.01 s to 0.009 s
                                    // before the packet start; the Vro row likewise covers 0.0995
                                    // s to 0.0996 s after its end.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIRes_V3, listOfQiMsgs[i].GlobalPktIndex, listOfQiMsgs[i].dStartTime - 0.01, listOfQiMsgs[i].dStartTime - 0.009);

                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.non_rectified_voltage, (listOfQiMsgs[i]?.dStartTime - 0.01).ToString(), dstart * 1000, Measurement_Unit.Volt, Measurement_Unit_Prefix.milli));

                                    #endregion

                                    #region         Vro

                                    qIRes_V5.UpdateTestResult(TestResult.PASS);

                                    qIRes_V5.UpdateTestDesc("Measured Vro" + Uro_Vro_Index + " is " + StaticHelpers.FormatVolt(dstop, Units.BASE_UNITS) + " at " + StaticHelpers.FormatTime(listOfQiMsgs[i].dStopTime + 0.0995, Units.BASE_UNITS));

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIRes_V5, listOfQiMsgs[i].GlobalPktIndex, listOfQiMsgs[i].dStopTime + 0.0995, listOfQiMsgs[i].dStopTime + 0.0996);

                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.rectified_voltage, (listOfQiMsgs[i]?.dStartTime + 0.0995).ToString(), dstop * 1000, Measurement_Unit.Volt, Measurement_Unit_Prefix.milli));

                                    #endregion

                                    #region Check for a difference between Uro and Vro

                                    // Each value is rounded to the millivolt before subtracting.
                                    // For example, Uro 5.1234 V and Vro 4.9876 V round to 5.123
                                    // and 4.988, giving 0.135 V, which is above 0.1 V, so the row
                                    // fails and reports 135 mV.
                                    var volt = Math.Abs(Math.Round(dstart, 3) - Math.Round(dstop, 3));
                                    if (volt > 0.1)
                                        qIRes_V4.UpdateTestResult(TestResult.FAIL);
                                    else
                                        qIRes_V4.UpdateTestResult(TestResult.PASS);

                                    qIRes_V4.UpdateTestDesc("Measured Voltage difference " + "Uro" + Uro_Vro_Index + " - Vro" + Uro_Vro_Index + " is " + StaticHelpers.FormatVolt(volt * 1000, Units.PREFIX_UNITS));

                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Vo_diff, (listOfQiMsgs[i]?.dStartTime + 0.0995).ToString(), volt * 1000, Measurement_Unit.Volt, Measurement_Unit_Prefix.milli));
                                    #endregion

                                    // Rows are added in Uro, Vro, difference order, so each triple
                                    // appears together in the results.
                                    qITest.AddTest(qIRes_V3, true);
                                    qITest.AddTest(qIRes_V5, true);
                                    qITest.AddTest(qIRes_V4, true);

                                }
                            }

                            #endregion
                        }
                        else
                        {
                            // Both regulation branches give the same NOT_RUN text, and in either
                            // case the PCH and configuration checks below still run.
                            qIRes_V1.UpdateTestResult(TestResult.NOT_RUN);

                            qIRes_V1.UpdateTestDesc("TPR unable to regulate the power level to its target operating point.");

                            qITest.AddTest(qIRes_V1, true);
                        }
                    }
                    else
                    {
                        qIRes_V1.UpdateTestResult(TestResult.NOT_RUN);

                        qIRes_V1.UpdateTestDesc("TPR unable to regulate the power level to its target operating point.");

                        qITest.AddTest(qIRes_V1, true);
                    }
                    #endregion

                    // Looks for the Ping phase that precedes the found power transfer phase, by
                    // its index; the PCH and configuration packets are read from that phase.
                    var PowerTransferPhasePrev = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, listOfTargetPhaseFromList.index);

                    if (PowerTransferPhasePrev != null)
                    {
                        var PCH = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerTransferPhasePrev, MsgType.PwrCntrlHold);

                        var CFG = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerTransferPhasePrev, MsgType.Configuration);

                        // The PCH check is given 100, the same hold-off value listed in the PCH
                        // status entry. Each verify call runs only if its packet was found, but
                        // both rows are added either way.
                        if (PCH != null)
                            ObjComm.objhelper.VerifyPowerControlHoldOffPacket(qIRes_V6, PCH, 100);

                        if (CFG != null)
                            ObjComm.objhelper.VerifyConfigurationPacket(qIRes_V7, CFG, 1);

                        qITest.AddTest(qIRes_V6, true);

                        qITest.AddTest(qIRes_V7, true);
                    }
                    else
                    {
                        // Without a preceding ping phase, only the PCH row is reported; the
                        // configuration row is not added.
                        qIRes_V6.UpdateTestResult(TestResult.NOT_RUN);

                        qIRes_V6.UpdateTestDesc("Tester failed to send PCH packet.");

                        qITest.AddTest(qIRes_V6, true);
                    }
                }
                else
                {
                    // Reached when no Power Transfer phase with CE −60 exists; no other row is
                    // added on this path.
                    qIRes_V1.UpdateTestResult(TestResult.NOT_RUN);

                    qIRes_V1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with CE -60.");

                    qITest.AddTest(qIRes_V1, true);
                }

            }
            catch (Exception ex) { Host FWHost = FWAppObj.FWHost; FWHost.WriteToDebugLogger(DebugModeType.NO_DEBUG, testCase.TestId + "--> ValidateTest()" + ex); }

            return bResult;
        }

        /// <summary>
        /// Lists the packets waitforvalidMsgs watches for, each with the text shown while it is
        /// missing and once it is seen; the 3 passed to StatusMessage equals the number of entries.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStsMsg = new List<StatusMessageElement>();

            var Packet1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.PingFrequency);

            Packet1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            Packet1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStsMsg.Add(Packet1);

            // The PCH entry carries the Power_Control_Hold_Off_Time value 100 that ValidateSubTest
            // also passes to the PCH check.
            var Packet2 = new StatusMessageElement(MsgType.PwrCntrlHold, false, 2, MsgDecodedEnum.Power_Control_Hold_Off_Time, 100);

            Packet2.strReceivedExpData = "Tester sent PCH data packet.";
            Packet2.strNotreceivedExpData = "Tester yet to send PCH data packet, please adjust the coil!";
            lstStsMsg.Add(Packet2);
            // The CE entry expects the decoded Control Error value −60, the same value the Power
            // Transfer phase is searched for.
            var Packet3 = new StatusMessageElement(MsgType.Control_Error, false, 3, MsgDecodedEnum.Control_Error_Value, -60);

            Packet3.strReceivedExpData = "Tester sent CE/-60 data packet.";
            Packet3.strNotreceivedExpData = "Tester yet to send CE/-60 data packet, please adjust the coil!";
            lstStsMsg.Add(Packet3);

            return new StatusMessage(lstStsMsg, 3);
        }
    }
}
