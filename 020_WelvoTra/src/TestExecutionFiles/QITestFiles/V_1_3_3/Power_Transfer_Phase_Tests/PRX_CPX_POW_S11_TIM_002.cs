/*
 * Runs a power transfer phase timing test and checks that the receiver leaves at least 6 ms
 * between a data packet and the next message. ExecuteTestcase starts section QEN_PT_MIN subsection
 * 5 on the SRC_LSMPT coil, waits using the RP3 status message from AddStatusMsgs, and stores the
 * captured messages in qIvalidationhelpers. ValidateTest must run after it and reads only the
 * first helper. ValidateSubtest then finds the latest power transfer phase and checks up to 40
 * data packets. For each one it measures the gap to the next message, records the minimum and
 * maximum gaps as measurements, and can write the gaps to a CSV file.
 */
using AppFrameWork;
using WelvoTra.TestExecutionFiles.QITestFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_TIM_002 : TCExecutionAbstract
    {
        /// <summary>
        /// Sets the static flag ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck when the test
        /// is constructed, so the flag is already true before ExecuteTestcase runs and stays set
        /// for any other code that reads it.
        /// </summary>
        public PRX_CPX_POW_S11_TIM_002()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            bool bRes = false;

            // Start_Service and Stop_Service bracket this test id whether or not the test is
            // selected, and messages are captured only inside the selected branch.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // According to above parameters , start test with section and subsection
                ObjComm.startTestCase_V201(SectionID_V201.QEN_PT_MIN, 5, 1, CoilType.SRC_LSMPT);

                // The status message built by AddStatusMsgs and the ten-minute delay go to
                // waitforvalidMsgs, and Getupdatedmsgs is read only after that call returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Stores a single helper tagged Subtest1. ValidateTest reads only index 0, so if
                // nothing is added here, validation falls into the TDSK branch.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return bRes;
        }//ExecuteTestcase()

        public override bool ValidateTest()
        {
            bool bRes = false;

            try
            {
                // An empty list means ExecuteTestcase captured nothing, for example when the test
                // was not selected, and the test is reported as TDSK with a rerun hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    //Validate each subtest
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                    // Update Test Results here
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }

                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.TDSK);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the method name and then swallowed, so any results
                // set before the throw are kept as they are.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Aggregate, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return bRes;
        }//ValidateTest()

        /// <summary>
        /// ValidateTest calls this method directly, while the override ValidateSubTest below only
        /// returns true. If a phase is found, it adds result_MaxPkts and then result_RPPack to
        /// testobj; if not, it adds result_PT alone.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRes = false;

            QITestResult result_PT = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Power Transfer Phase", 0);
            QITestResult result_RPPack = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify that a Power Receiver does not send a next data packet too early", 1);
            QITestResult result_MaxPkts = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify 40 received RP8,CHS and PROP packets", 2);

            try
            {
                // When the Is_LS_MPP property is true, the gap table is written to CSV at the end.
                // The cast throws if the value is not a boxed bool, and the catch below logs that.
                bool bSubTestRes = (bool)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Is_LS_MPP);
                StringBuilder sb_values = new StringBuilder();
                double dTsilent = 0;
                // Stays true unless some gap under 6 ms is found; only while it is true is the FR
                // branch below taken.
                bool bTsilentfailed = true;

                List<QIMsg> considerablePkts = new List<QIMsg>();
                List<QIMsg> considerablePkts_Min = new List<QIMsg>();
                List<QIMsg> considerablePkts_Max = new List<QIMsg>();
                double dmin_tsilent = 0;
                double dmax_tsilent = 0;

                // Get latest occurrence of Power tranfer phase
                QIPhaseControl QIPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase);
                if (QIPhase != null)
                {
                    // Keeps messages whose type has the integer value 4 or 5, plus any type in
                    // CommonHelper.allPropMsgTypes. The result descriptions below call these RP8,
                    // CHS and PROP packets.
                    List<QIMsg> logged_ValidMsgs = (QIPhase.qIMsgs.FindAll(x => (int)x.msgType >= 4 && (int)x.msgType <= 5 || (CommonHelper.allPropMsgTypes.Contains(x.msgType)))) ?? new List<QIMsg>();
                    // With 57 logged packets, the first 40 in list order are checked, the other 17
                    // are ignored, and the count result is FR. Below 40, every packet is checked
                    // and the result is TDSK. In both cases the mapping spans from the first to
                    // the last of all logged packets.
                    if (logged_ValidMsgs.Count >= 40)
                    {
                        result_MaxPkts.UpdateTestResult(TestResult.FR);
                        considerablePkts = logged_ValidMsgs.GetRange(0, 40);
                        ObjComm.objhelper.UpdateTestResultswithMapping(result_MaxPkts, logged_ValidMsgs?.FirstOrDefault()?.GlobalPktIndex ?? 0, logged_ValidMsgs?.FirstOrDefault()?.dStartTime ?? 0, logged_ValidMsgs?.LastOrDefault()?.dStopTime ?? 0, "TPT logged more than 40 (RP8, CHS, and/or PROP) data packets.");
                    }
                    else
                    {
                        result_MaxPkts.UpdateTestResult(TestResult.TDSK);
                        considerablePkts.AddRange(logged_ValidMsgs);
                        ObjComm.objhelper.UpdateTestResultswithMapping(result_MaxPkts, logged_ValidMsgs?.FirstOrDefault()?.GlobalPktIndex ?? 0, logged_ValidMsgs?.FirstOrDefault()?.dStartTime ?? 0, logged_ValidMsgs?.LastOrDefault()?.dStopTime ?? 0, $"TPT logged {logged_ValidMsgs.Count} (RP8, CHS, and/or PROP) data packets.");
                    }

                    testobj.AddTest(result_MaxPkts);

                    if (considerablePkts.Count > 0)
                    {
                        for (int i = 0; i < considerablePkts.Count; i++)
                        {
                            // The follower is the first message in list order anywhere in the
                            // phase, of any type, whose start is later than this packet's stop. A
                            // packet with no follower is skipped and adds no CSV row.
                            QIMsg minTsilent = QIPhase.qIMsgs.Find(x => x.dStartTime > considerablePkts[i].dStopTime);
                            if (minTsilent != null)
                            {
                                // A packet that stops at 1.200 s, followed by a message that
                                // starts at 1.207 s, gives a gap of 0.007 s.
                                dTsilent = minTsilent.dStartTime - considerablePkts[i].dStopTime;

                                sb_values.Append($"{considerablePkts[i].dStopTime},{minTsilent.dStartTime},{dTsilent}\n");

                                // When index 0 has a follower, its gap seeds both the minimum and
                                // the maximum, so later comparisons start from a real gap instead
                                // of the initial 0.
                                if (i == 0)
                                {
                                    dmin_tsilent = dTsilent;
                                    dmax_tsilent = dTsilent;
                                }

                                // Because the comparisons use <= and >=, a tie replaces the stored
                                // pair, so each extreme keeps the last packet pair that had that
                                // gap.
                                if (dTsilent <= dmin_tsilent)
                                {
                                    dmin_tsilent = Math.Min(dmin_tsilent, dTsilent);
                                    considerablePkts_Min = new List<QIMsg> { considerablePkts[i], minTsilent };
                                }

                                if (dTsilent >= dmax_tsilent)
                                {
                                    dmax_tsilent = Math.Max(dmax_tsilent, dTsilent);
                                    considerablePkts_Max = new List<QIMsg> { considerablePkts[i], minTsilent };
                                }

                                // 6.0e-03 s is 6 ms. A gap of 0.005 s sets FA and maps the result
                                // from this packet to the follower's start. The break then ends
                                // the loop, so the minimum, maximum and CSV rows cover only the
                                // packets up to the failing one.
                                if (dTsilent < 6.0e-03)
                                {
                                    bTsilentfailed = false;
                                    result_RPPack.UpdateTestResult(TestResult.FA);
                                    result_RPPack.UpdateTestDesc($"Measured time interval doesn't satisfy tsilent({StaticHelpers.FormatTime(dTsilent)}) ≥ 6 ms");

                                    ModuleHelperTPT.Map_TestResult_Index_Timing(result_RPPack, considerablePkts[i].GlobalPktIndex, considerablePkts[i].dStopTime, minTsilent.dStartTime);

                                    break;
                                }
                            }
                        }      

                        // Gaps are in seconds and are multiplied by 1000 to match the milli
                        // prefix, so 0.0052 s is stored as 5.2. The timestamp is the stop time of
                        // the first packet in the stored pair, or 0 when no pair was stored.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.DataPacketMin_TimeMeasurement, considerablePkts_Min?.FirstOrDefault()?.dStopTime ?? 0, dmin_tsilent * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.DataPacketMax_TimeMeasurement, considerablePkts_Max?.FirstOrDefault()?.dStopTime ?? 0, dmax_tsilent * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));

                        // This is reached with true only when every gap that was checked was 6 ms
                        // or more. The pass is then mapped over the first to last packet that was
                        // considered.
                        if (bTsilentfailed)
                        {
                            result_RPPack.UpdateTestResult(TestResult.FR);
                            ModuleHelperTPT.Map_TestResult_Index_Timing(result_RPPack, considerablePkts?.FirstOrDefault()?.GlobalPktIndex ?? 0, considerablePkts?.FirstOrDefault()?.dStartTime ?? 0, considerablePkts?.LastOrDefault()?.dStopTime ?? 0);

                            result_RPPack.UpdateTestDesc($"All measured time intervals satisfy tsilent ≥ 6 ms");
                        }

                        // Runs in both the pass and the fail case, after the pass or fail result
                        // has been set.
                        ObjComm.objhelper.Tsilent_MinMax(result_RPPack, dmin_tsilent, dmax_tsilent, considerablePkts_Min, considerablePkts_Max);

                        if (bSubTestRes)
                        {
                            // The file is the test case short name plus _tsilent.csv, placed in
                            // ReferenceData under the report temp folder. Opening a StreamWriter
                            // on a path overwrites any file already there.
                            var path = $"{FWAppObj.FWHost.DirTempreport}\\ReferenceData\\{testCase.TestCaseEnum.GetTestCaseShortNameFromEnum()}_tsilent.csv";

                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(path))
                            {
                                sw.WriteLine($"RP8_CHS_and/or PROP packet stop time (sec),next RP8_CHS_and/or PROP packet start time (sec), Tsilent (sec)");
                                // Each row already ends with a newline, so WriteLine adds one more
                                // empty line at the end of the file.
                                sw.WriteLine(sb_values);
                            }
                        }
                    }
                    else
                    {
                        // No packet matched the filter, so the gap check could not run.
                        result_RPPack.UpdateTestResult(TestResult.TDSK);
                        result_RPPack.UpdateTestDesc("TPT didn't logged any of the packet(RP8,CHS and/or PROP)");
                    }

                    testobj.AddTest(result_RPPack);
                }
                else
                {
                        // No power transfer phase was found, so only this TDSK result is added.
                        result_PT.UpdateTestResult(TestResult.TDSK);
                        result_PT.UpdateTestDesc("TPT didn't logged any Power Transfer Phase packets");
                        testobj.AddTest(result_PT);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Aggregate, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }

            return bRes;
        }//ValidateSubtest()

        /// <summary>
        /// Builds the single RP3 control error status element used during the capture. The two
        /// strings are the texts shown for the logged and not-yet-logged states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement sc_Statusmessage_PowerTransferPhase = new StatusMessageElement(MsgType.RP3, false, 1, MsgDecodedEnum.logging_mppPTControlErrorPacket);
            sc_Statusmessage_PowerTransferPhase.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
            sc_Statusmessage_PowerTransferPhase.strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!";
            StatusMsgs.Add(sc_Statusmessage_PowerTransferPhase);

            return new StatusMessage(StatusMsgs, 1);
        }

        #region "Non implemented methods"
        public override void PreExecutionCheck()
        {
            // Not Needed for this test.
        }

        public override bool PreValidationCheck()
        {
            return true;
        }//PreValidationCheck()

        /// <summary>
        /// ValidateTest does not call this override; the lowercase-t ValidateSubtest above does the
        /// work.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        { }
        #endregion
    }
}
