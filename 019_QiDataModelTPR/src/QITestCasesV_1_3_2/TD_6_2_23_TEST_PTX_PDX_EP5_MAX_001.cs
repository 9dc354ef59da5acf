/*
 * Runs one maximum-power compliance test with the MAX coil against an EPP5 transmitter, then
 * grades the captured traffic into four sub-results. ExecuteTestcase starts the tester service,
 * clears the previous case, selects the coil, enables fixed slow CE increments and starts case 24.
 * It then handles the placement prompts, waits for the messages described by AddStatusMsgs and
 * stores what was captured as a QIvalidationhelper. ValidateTest must run afterwards on the same
 * instance. It hands the first stored helper to its overload, which checks in turn the power
 * transfer phase, the step to an 8.7 load, the CE packet count and the rectified voltage, and
 * stops at the first missing prerequisite. Profiles other than EPP5 are marked NA without touching
 * the tester.
 */
using AppFrameWork;
using LordeLix;
using PacketModuleLib;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// State passes from ExecuteTestcase to ValidateTest only through _qivalidation, so both calls
    /// must be made on the same object, in that order.
    /// </summary>
    internal class TD_6_2_23_TEST_PTX_PDX_EP5_MAX_001 : iTestCase
    {
        #region "GlobalParams"

        /// <summary>
        /// Obtained in the constructor from GetTesterCommCfgObject(false); the tester calls,
        /// message helpers and measurement list used below all go through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned through testCase before ExecuteTestcase runs, because that method reads
        /// the test id, the selection flag and the result object from it.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Starts empty and receives one helper per selected run of ExecuteTestcase; ValidateTest
        /// reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        {
            get { return this.testObj; }
            set { this.testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }


        #endregion "GlobalParams"

        #region "Class Methods"
        public TD_6_2_23_TEST_PTX_PDX_EP5_MAX_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bReturn = false;

            // Only the EPP5 profile drives the tester; any other profile takes the else branch,
            // which never starts the service.
            if (QIHelper._dutProfile == DutProfile.EPP5)
            {

                // Start_Service is called before the selection check and Stop_Service after it, so
                // the service is started and stopped even when the case is not selected.
                ObjComm.Start_Service(this.testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    FWAppObj.FWHost.ShowMessage("If PT has External Power Supply, ensure to apply 10w or more rated external power.");
                    CoilType coilType = CoilType.MAX;
                    // The previous case is cleared and the coil chosen before slow CE increments
                    // are enabled and the case is started.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.MAX);
                    ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(true);

                    ObjComm.StartTestCase_V_1_3(24, coilType);
                    ObjComm.Pol_UserInteractions(TestAction.Submit, CoilType.pd6); // LPP check ,to restore original coil
                    ObjComm.Pol_UserInteractions(TestAction.ConfirmPlacement, coilType); // qi_v1_3_test_6_2_22
                                                                                         //Validate any IVdevice required msgs wait for 10 mins
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // The messages gathered during the wait are wrapped in a helper tagged MRA1
                    // and the coil; ValidateTest later searches its FWassersionMsgs.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MRA1, coilType));//adding Validating msgs to helper
                }
                // The slow-increment flag set above is cleared on every path through this branch,
                // including when the case was not selected.
                ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(false);
                ObjComm.Stop_Service(this.testCase.TestId.ToString());

            }
            else
            {
                // ValidateTest's else-if checks for this NA, so the verdict is not later replaced
                // with MANUAL.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Test Case is applicable to EPP5 Transmitters.");

            }

            return bReturn;
        }

        public bool ValidateTest()
        {
            bool bReturn = false;
            // An empty list means nothing was captured, for example because the case was not
            // selected; the result then becomes MANUAL, unless ExecuteTestcase already marked it
            // NA.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);// we are using MRA coil #0 index to validate.
                // Writes back the TestResult value as it stands after the overload has added its
                // sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NA)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.MANUAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bReturn;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bReturn = false;
            {

                try
                {
                    // Four sub-results numbered 1 to 4; in LPP mode the same checks are relabelled
                    // TD 6_2_24. Each one is added to qITest only when its branch is reached, so a
                    // missing prerequisite leaves the later ones out.
                    QITestResult TD6_2_Verify_Transfer_Phase = new QITestResult("TD 6_2_23 : Verify Power transfer Phase", 1);
                    QITestResult TD6_2_Step_to_Target_LoadPower = new QITestResult("TD 6_2_23 : Step to Target Load Power", 2);
                    QITestResult TD6_2_Verify_CE_packets = new QITestResult("TD 6_2_23 : Verify CE packets", 3);
                    QITestResult TD6_2_Monitor_Load_voltage = new QITestResult("TD 6_2_23 : Monitor Load Voltage", 4);
                    if (QIHelper.QIAppmode == QIAppMode.LPP)
                    {
                        TD6_2_Verify_Transfer_Phase = new QITestResult("TD 6_2_24 : Verify Power transfer Phase", 1);
                        TD6_2_Step_to_Target_LoadPower = new QITestResult("TD 6_2_24 : Step to Target Load Power", 2);
                        TD6_2_Verify_CE_packets = new QITestResult("TD 6_2_24 : Verify CE packets", 3);
                        TD6_2_Monitor_Load_voltage = new QITestResult("TD 6_2_24 : Monitor Load Voltage", 4);
                    }

                    //Extracting cycle to check if it transferred power
                    // Get the Step 3 for 5 W atleast for 20 s 
                    //(because verify this phase will take 42 packets, est 10 sec per packets),
                    //instead checking for step 4 which will take too long.
                    QIPhaseControl qIPhase = m_ObjComm.objhelper.GetExpectedQIphaseWithLoad(qIvalidationhelper, Phase_Type.Maximum_Power, 0, 70, 8.7);
                    // A null phase means no Maximum_Power phase matched the 0 and 70 arguments and
                    // the 8.7 load; only the transfer-phase sub-result is then reported, as
                    // MANUAL.
                    if (qIPhase != null)
                    {
                        //Verify Power transfer phase & potential load power
                        {
                            TD6_2_Verify_Transfer_Phase.UpdateTestResult(TestResult.PASS);
                            qITest.AddTest(TD6_2_Verify_Transfer_Phase, true);
                        }

                        //Step to Target load power.
                        //Required attempts to fail,outside seek msgs from FW (after SR2, SS)
                        List<AssersionMsg> test = qIvalidationhelper.FWassersionMsgs.FindAll(o => o.dStartTime > qIPhase.qIMsgs.First().dStartTime);
                        // A null result goes to the MANUAL branch below, which skips both the CE
                        // check and the voltage check.
                        AssersionMsg loadmsgobj = m_ObjComm.objhelper.GetloadMessage(test, 8.7, EloadMode.SinglePulse);
                        if (loadmsgobj != null)
                        {
                            double dsign = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)DataSource.Isense, loadmsgobj.dStartTime, 0.001, "");
                            double dVrect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, loadmsgobj.dStartTime, 0.001, "");
                            TD6_2_Step_to_Target_LoadPower.UpdateTestResult(TestResult.PASS);
                            TD6_2_Step_to_Target_LoadPower.UpdateTestDesc("TPR_1F Switched its load to 8.7ohms at " + StaticHelpers.FormatTime(loadmsgobj.dStartTime, Units.MILLI));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TD6_2_Step_to_Target_LoadPower, loadmsgobj.GlobalPktIndex, loadmsgobj.dStartTime, loadmsgobj.dStopTime);
                            // Records the 8.7 load as a measurement stamped with the switch time.
                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", loadmsgobj.dStartTime.ToString(), "8.7", (Measurement_Unit)1, "None"));
                            qITest.AddTest(TD6_2_Step_to_Target_LoadPower, true);

                            //Verify CE packets
                            List<AppFrameWork.QIMsg> qimsgs = ObjComm.objhelper.GetCEMsgswithExpectedValues(qIPhase.qIMsgs, qIPhase.qIMsgs.First().iMsgInd, new List<int>() { -1, 0, 1 }, 40);
                            // Fewer than 40 gives MANUAL rather than FAIL. Either way the
                            // sub-result is added and the voltage check still runs.
                            if (qimsgs.Count >= 40)
                            {
                                TD6_2_Verify_CE_packets.UpdateTestResult(TestResult.PASS);
                                TD6_2_Verify_CE_packets.UpdateTestDesc("Tester sent 40 CE packets containing -1,0,1");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TD6_2_Verify_CE_packets, qimsgs.First().GlobalPktIndex, qimsgs.First().dStartTime, qimsgs.Last().dStopTime);
                            }
                            else
                            {
                                TD6_2_Verify_CE_packets.UpdateTestResult(TestResult.MANUAL);
                                TD6_2_Verify_CE_packets.UpdateTestDesc("Tester unable to send atleast 40 CE packets containing -1,0,1");
                            }
                            qITest.AddTest(TD6_2_Verify_CE_packets, true);



                            //Monitor Load voltage
                            double dVlmid = 0;
                            // Voltage monitoring starts at the first WiPowerCommand assertion
                            // whose start lies strictly between the start times of the phase's
                            // first and last messages; if there is none, the sub-result is MANUAL.
                            AssersionMsg CeInRange = qIvalidationhelper.FWassersionMsgs.Find(o => o.msgType == MsgType.WiPowerCommand && o.dStartTime < qIPhase.qIMsgs.Last().dStartTime && o.dStartTime > qIPhase.qIMsgs.First().dStartTime);
                            if (CeInRange != null)
                            {
                                // Compares the phase's last stop time with the command start. For
                                // example, a stop at 300 and a start at 200 differ by 100, which
                                // is below 120, so the result is set to MANUAL. The loop below
                                // still runs, and a sample above 7.5 replaces that MANUAL with
                                // FAIL.
                                if (qIPhase.qIMsgs.Last().dStopTime - CeInRange.dStartTime < 120)
                                {
                                    TD6_2_Monitor_Load_voltage.UpdateTestResult(TestResult.MANUAL);
                                    TD6_2_Monitor_Load_voltage.UpdateTestDesc("BSUT detached while regulating voltage in final step");
                                }
                                // Only Identification messages after the command are sampled. Each
                                // sample is the rectified voltage averaged over a 0.01 window,
                                // taken 0.1 after the message stops.
                                List<QIMsg> qIMsgs = qIPhase.qIMsgs.FindAll(o => o.msgType == MsgType.Identification && o.dStartTime > CeInRange.dStartTime);
                                foreach (QIMsg obj in qIMsgs)
                                {
                                    dVlmid = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, obj.dStopTime + 0.1, 0.01, "");
                                    // The first sample above 7.5 fails the sub-result, records
                                    // that sample and ends the loop; exactly 7.5 does not fail.
                                    if (dVlmid > 7.5)
                                    {
                                        TD6_2_Monitor_Load_voltage.UpdateTestDesc("BSUT exceeded 7.5V measured Vr is " + dVlmid.ToString("0.0000") + "V at " + StaticHelpers.FormatTime(obj.dStopTime + 0.1, Units.MILLI));
                                        TD6_2_Monitor_Load_voltage.UpdateTestResult(TestResult.FAIL);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD6_2_Monitor_Load_voltage, obj.GlobalPktIndex, obj.dStartTime, obj.dStopTime);
                                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", obj.dStopTime.ToString(), dVlmid.ToString(), (Measurement_Unit)2, "None"));
                                        break;
                                    }
                                }
                                // When nothing exceeded the limit and the BSUT did not detach early,
                                // the last sample taken is stored as the measurement.
                                if (TD6_2_Monitor_Load_voltage.TestResult != TestResult.FAIL && TD6_2_Monitor_Load_voltage.TestResult != TestResult.MANUAL)
                                {
                                    TD6_2_Monitor_Load_voltage.UpdateTestResult(TestResult.PASS);
                                    TD6_2_Monitor_Load_voltage.UpdateTestDesc("BSUT does not exceeded 7.5V in Step5.");
                                    // If no Identification message follows the command,
                                    // qIMsgs.Last() throws here. The catch below then logs it, and
                                    // the voltage sub-result is never added.
                                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", (qIMsgs.Last().dStopTime + 0.1).ToString(), dVlmid.ToString(), (Measurement_Unit)2, "None"));
                                }
                            }
                            else
                            {
                                TD6_2_Monitor_Load_voltage.UpdateTestResult(TestResult.MANUAL);
                                TD6_2_Monitor_Load_voltage.UpdateTestDesc("TPR unable to send CE's with (0 ~ 3) for attempting Ul");
                            }

                            qITest.AddTest(TD6_2_Monitor_Load_voltage, true);
                        }
                        else
                        {
                            /// TPR_1F unable to swithc its load after BSUT trasfered power/Bsut detched while switching load in seek steps
                            TD6_2_Step_to_Target_LoadPower.UpdateTestResult(TestResult.MANUAL);
                            // On this path the CE and voltage sub-results are not added to qITest.
                            TD6_2_Step_to_Target_LoadPower.UpdateTestDesc("TPR_1F unable to switch its load to 8.7 ohms.verify setup and re-run.");
                            qITest.AddTest(TD6_2_Step_to_Target_LoadPower, true);

                        }

                    }
                    else
                    {
                        // When no phase is found, this is the only sub-result added.
                        TD6_2_Verify_Transfer_Phase.UpdateTestResult(TestResult.MANUAL);
                        TD6_2_Verify_Transfer_Phase.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with minimum CE packets and unable to switch to Target load power, Verify the setup and rerun.");
                        qITest.AddTest(TD6_2_Verify_Transfer_Phase, true);
                    }
                }

                catch (Exception ex)
                {
                    // An exception ends validation. Sub-results already added stay in qITest, the
                    // later ones are missing, and the error is only written to the debug log with
                    // the test id.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "  --> ValidateTest()" + ex);
                }
            }
            return bReturn;

        }


        /// <summary>
        /// This function adds the protocol message with respect to test case and noramlly if needed FW will update it with relevant values that has to be checked in order to signal
        /// certification team to stop the test at protocol level and signal BSUT for a soft removal 
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstobj = new List<StatusMessageElement>();
            // The single element watches for an Identification message's MajorDeviceClass; the two
            // strings below are the texts for when it has and has not been received.
            StatusMessageElement statusmaxpowertransferblock = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.MajorDeviceClass, null);
            statusmaxpowertransferblock.strReceivedExpData = "Tester established Communication with BSUT, Monitor Load voltage.";
            statusmaxpowertransferblock.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstobj.Add(statusmaxpowertransferblock);
            // ExecuteTestcase passes this ordered status message to waitforvalidMsgs.
            StatusMessage msg = new StatusMessage(lstobj, MsgChkOrders.Ordered);
            return msg;
        }
        #endregion "Class Methods"
    }

}
