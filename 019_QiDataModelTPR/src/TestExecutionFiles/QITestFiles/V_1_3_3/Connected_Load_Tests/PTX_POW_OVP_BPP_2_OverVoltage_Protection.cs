/*
 * Checks that a BPP receiver keeps its rectified voltage in bounds after the tester switches to an
 * 820 ohm load. ExecuteTestcase starts the service, assigns the load, triggers a
 * remove-and-replace, waits for packets and stores one validation helper in the shared
 * qIvalidationhelpers list. ValidateTest needs that list to be filled. It hands the first helper
 * to ValidateSubTest, which adds up to four subresults: reaching power transfer with 820 ohm, the
 * switch to 820 ohm, the averaged voltage around the switch staying under 20 V, and sampled
 * packets from 0.5 s to 1 s after the switch staying at or under 16 V. AddStatusMsgs supplies the
 * expected messages used while waiting.
 */
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    //BPP 
    class PTX_POW_OVP_BPP_2_OverVoltage_Protection : TCExecutionAbstract
    {

        /// <summary>
        /// Nothing is prepared before execution for this test.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Steps run in order: start the service, drive the tester only when the test case is
        /// selected, then stop the service.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool blnStatus = false;
            //Step 1
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            //Step 2
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the run on the PTX_A11 coil in section 11, with the remaining arguments
                // passed as given.
                ObjComm.StartTestCase_V_1_3(20, CoilType.PTX_A11, SectionID.Section_11,
                        false,
                        true,
                        null,
                        false,
                        -1,
                        true);
                // The assigned load is set on PTX_POW before the remove-and-replace trigger, so
                // the load is in place when the receiver is placed again.
                ObjComm.Pol_UserInteractions(TestAction.SetAssignedLoad_V1p3, CoilType.PTX_POW, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.TriggerRemove_and_Replace, CoilType.PTX_A11, true, true, false);
                // Waits for packets, using the status messages from AddStatusMsgs to describe what
                // is expected.
                ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // A helper is added only on the selected path; with none, ValidateTest reports
                // UnKnown.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PTX_A11));
            }
            // The service is stopped on both paths, selected or not.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return blnStatus;
        }

        public override bool ValidateTest()
        {
            bool blnStatus = false;
            // An empty helper list means execution captured nothing, so the overall result becomes
            // UnKnown with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result that ValidateSubTest's added subtests leave on the test
                // result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.UnKnown);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return blnStatus;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool blnStatus = false;

            // The four subresults are numbered 1 to 4, and each is added only once its branch is
            // reached.
            QITestResult power_transferTEST = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
            QITestResult loadswitch820T = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 820Ohm Load", 2);
            QITestResult measuredLoadTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measured Load Voltage through out the recording", 3);
            QITestResult aftInitLoadV = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Load Voltage after switching to 820Ohm", 4);
            // A null phase means no power transfer phase with an 820 ohm load was found, so only
            // subresult 1 is recorded, as UnKnown.
            QIPhaseControl qIPhaseControl1 = ObjComm.objhelper.GetExpectedQIphaseWithLoad(QiPktData, Phase_Type.Power_transfer_Phase, 0, 0, 820);
            if(qIPhaseControl1 !=null)
            {
                power_transferTEST.UpdateTestResult(TestResult.PASS);
                testobj.AddTest(power_transferTEST, true);

                // The start time of the 820 ohm load message anchors every later time window in
                // this method.
                AssersionMsg asr820ohms = ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, 820, EloadMode.OHM, -1);
                if (asr820ohms != null)
                {
                    loadswitch820T.UpdateTestResult(TestResult.PASS);
                    loadswitch820T.UpdateTestDesc($"TPR Switched its load to 820ohms. Observed at {StaticHelpers.FormatTime(asr820ohms.dStartTime, Units.SECONDS)}");
                    testobj.AddTest(loadswitch820T, true);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(loadswitch820T, asr820ohms.GlobalPktIndex, asr820ohms.dStartTime, asr820ohms.dStartTime);

                    // Averages channel 2 from a start 1 s before the switch, with a span argument
                    // of 2. A value of 20 or more fails subresult 3.
                    FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr820ohms.dStartTime - 1, 2, out _, out double avgVal);
                    if (avgVal >= 20)
                    {
                        measuredLoadTest.UpdateTestResult(TestResult.FAIL);
                        measuredLoadTest.UpdateTestDesc($"TPR regulated Rectified voltage Vr to [20V], Measured regulated Voltage is {StaticHelpers.FormatVolt(avgVal, Units.SECONDS, 3)}");
                    }
                    else
                    {
                        measuredLoadTest.UpdateTestResult(TestResult.PASS);
                        measuredLoadTest.UpdateTestDesc("Load voltage does not crossed 20V through out the recording");
                    }
                    testobj.AddTest(measuredLoadTest, true);

                    // The averaged value is stored as a measurement keyed by the switch time,
                    // whether subresult 3 passed or failed.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.C3_2_ABS_Vr_Measured_Peak, asr820ohms?.dStartTime.ToString(), avgVal, Measurement_Unit.Volt, Measurement_Unit_Prefix.nNONE));
                    double eachVal = 0;
                    // Takes the first packet after the switch. If it is LOST_POWER_SIGNAL, the
                    // receiver dropped at once and subresult 4 is UnKnown. If no packet follows,
                    // firstMsg is null, the comparison is unequal, and the scan still runs.
                    QIMsg firstMsg = QiPktData.qIMsgs.Find(x => x.dStartTime > asr820ohms.dStartTime);
                    if ( firstMsg?.msgType != MsgType.LOST_POWER_SIGNAL)
                    { 
                        //Check Load after switching to 820OHM till lost power signal occurs
                        for (int i = 0; i < QiPktData.qIMsgs.Count; i++)
                        {
                            // Only a LOST_POWER_SIGNAL after the switch ends the scan; earlier
                            // ones are passed over.
                            if (QiPktData.qIMsgs[i].msgType == MsgType.LOST_POWER_SIGNAL && QiPktData.qIMsgs[i].dStartTime > asr820ohms.dStartTime)
                            {
                                break;
                            }

                            // The loop scans from the start of the list. Only packets from 0.5 s
                            // to 1 s after the switch are sampled, and it stops at the first
                            // LOST_POWER_SIGNAL after the switch or once past 1 s. For example, with the switch at
                            // 10.0 s, packets between 10.5 s and 11.0 s are checked.
                            if (QiPktData.qIMsgs[i].dStartTime >= asr820ohms.dStartTime + 1)//loadmodulation message time
                            {
                                break;
                            }
                            if (QiPktData.qIMsgs[i].dStartTime > asr820ohms.dStartTime + 0.5)
                            {
                                // Each sampled packet averages channel 2 from 30 ms after its
                                // start over a 0.1 span. For example, a packet at 10.6 s is
                                // measured from 10.63 s.
                                eachVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, QiPktData.qIMsgs[i].dStartTime + 0.030, 0.1);

                                // The first sample above 16 fails subresult 4, records its packet
                                // timing and a measurement, and ends the scan, so later packets
                                // are not checked.
                                if (eachVal > 16)
                                {
                                    aftInitLoadV.UpdateTestDesc($"Load voltage exceeded 16V measured Vr is {StaticHelpers.FormatVolt(eachVal, Units.SECONDS, 3)} at {StaticHelpers.FormatTime(QiPktData.qIMsgs[i].dStartTime + 0.010, Units.SECONDS)}");
                                    aftInitLoadV.UpdateTestResult(TestResult.FAIL);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(aftInitLoadV, QiPktData.qIMsgs[i].GlobalPktIndex, QiPktData.qIMsgs[i].dStartTime, QiPktData.qIMsgs[i].dStartTime);
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.C3_2_ABS_Vr_Measured_Peak, QiPktData.qIMsgs[i]?.dStartTime.ToString(), eachVal, Measurement_Unit.Volt, Measurement_Unit_Prefix.nNONE));
                                    break;
                                }
                            }
                        }
                        // Passes when no sample failed, including when no packet fell inside the
                        // 0.5 s to 1 s window.
                        if(aftInitLoadV.TestResult != TestResult.FAIL)
                        {
                            aftInitLoadV.UpdateTestResult(TestResult.PASS);
                            aftInitLoadV.UpdateTestDesc("Load voltage doesnot exceed 16V at any time in between data packets from 500 ms after switching to 820ohms.");
                        }
                    }
                    else
                    {
                        aftInitLoadV.UpdateTestResult(TestResult.UnKnown);
                        aftInitLoadV.UpdateTestDesc("BSUT detached after applying 820 ohm.");
                    }
                    testobj.AddTest(aftInitLoadV, true);
                }
                else
                {
                    // Without an 820 ohm load message, subresults 3 and 4 are never added.
                    loadswitch820T.UpdateTestResult(TestResult.UnKnown);
                    loadswitch820T.UpdateTestDesc("TPR could not switched its load to 820ohms.verify setup and re-run.");
                    testobj.AddTest(loadswitch820T, true);
                }
            }
            else
            {
                power_transferTEST.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with 820Ohm, Verify the setup and re-run again");
                power_transferTEST.UpdateTestResult(TestResult.UnKnown);
                testobj.AddTest(power_transferTEST, true);
            }
            return blnStatus;
        }

        //Logs to generate End Message and Test Case Report after the execution.
        public StatusMessage AddStatusMsgs()
        {
            // Builds the expected-message list that guides waitforvalidMsgs: first communication
            // with the receiver, then an OUT_POW entry tied to the load.
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement msgElement1 = new StatusMessageElement(MsgType.Configuration, false, 1);
            msgElement1.strReceivedExpData = "Tester established Communication with BSUT.";
            msgElement1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsgElements.Add(msgElement1);

            StatusMessageElement msgElement2 = new StatusMessageElement(MsgType.OUT_POW, true, 2);
            // 820 ohms matches the load that ValidateSubTest later searches for.
            msgElement2.EloadinOhms = 820;
            msgElement2.strReceivedExpData = "Tester draws Load of 820 ohms.";
            statusMsgElements.Add(msgElement2);
            return new StatusMessage(statusMsgElements, 3);
        }
    }
}
