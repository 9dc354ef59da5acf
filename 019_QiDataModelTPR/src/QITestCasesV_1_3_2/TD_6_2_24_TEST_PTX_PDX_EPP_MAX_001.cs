/*
 * Runs the maximum-power compliance test with the EPPMAX coil and grades the captured traffic into
 * five sub-results; the target load is derived from the advertised potential power.
 * ExecuteTestcase starts the tester service, clears the previous case and selects the coil. It
 * enables fixed slow CE increments, starts case 25 in the 5 W power-stage section, handles the
 * placement prompts and waits for the messages described by AddStatusMsgs. It then stores the
 * captured traffic as a QIvalidationhelper. ValidateTest must run afterwards on the same instance
 * and hands the first helper to its overload. The overload checks the transfer phase, the
 * potential power reported by the transmitter, the step to the target load, the CE packet count
 * and the rectified voltage. It stops at the first missing prerequisite.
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
    internal class TD_6_2_24_TEST_PTX_PDX_EPP_MAX_001 : iTestCase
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
        public TD_6_2_24_TEST_PTX_PDX_EPP_MAX_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bReturn = false;

            // This case runs for any DUT profile. Start_Service and Stop_Service bracket the
            // selection check, so both are called even when the case is not selected.
            ObjComm.Start_Service(this.testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                FWAppObj.FWHost.ShowMessage("If PT has External Power Supply, ensure to apply 2* times of Potential Power or more rated external power.");
                CoilType coilType =  CoilType.EPPMAX;
                // The previous case is cleared and the coil chosen before slow CE increments are
                // enabled and the case is started.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.EPPMAX);
                ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(true);

                ObjComm.StartTestCase_V_1_3(25, coilType, SectionID._5_W_Power_Stage, true);
                ObjComm.Pol_UserInteractions(TestAction.Submit, CoilType.pd6); // LPP check ,to restore original coil
                ObjComm.Pol_UserInteractions(TestAction.ConfirmPlacement, coilType); // qi_v1_3_test_6_2_22
                //Validate any IVdevice required msgs wait for 10 mins
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The messages gathered during the wait are wrapped in a helper tagged MRA1 and
                // the coil. ValidateTest later reads both its qIMsgs and its FWassersionMsgs.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MRA1, coilType));//adding Validating msgs to helper
            }
            // The slow-increment flag is cleared even when the case was not selected.
            ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(false);
            ObjComm.Stop_Service(this.testCase.TestId.ToString());

            return bReturn;
        }

        public bool ValidateTest()
        {
            bool bReturn = false;
            // An empty list, for example when the case was not selected, always gives MANUAL,
            // because no earlier step writes NA for this case.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);// we are using MRA coil #0 index to validate.
                // Writes back the TestResult value as it stands after the overload has added its
                // sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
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
                    // Five sub-results numbered 1 to 5; in LPP mode the same checks are relabelled
                    // TD 6_2_25. Number 5 is added to qITest right after number 1, before the load
                    // step.
                    QITestResult TD6_2_Verify_Transfer_Phase = new QITestResult("TD 6_2_24 : Verify Power transfer Phase", 1);
                    QITestResult TD6_2_Step_to_Target_LoadPower = new QITestResult("TD 6_2_24 : Step to Target Load Power", 2);
                    QITestResult TD6_2_Verify_CE_packets = new QITestResult("TD 6_2_24 : Verify CE packets", 3);
                    QITestResult TD6_2_Monitor_Load_voltage = new QITestResult("TD 6_2_24 : Monitor Load Voltage", 4);
                    QITestResult TD6_2_Verify_Potential_Load_Power = new QITestResult("TD 6_2_24 : Verify Potential Load Power from Ptx to Self-Declaration Form", 5);
                    if (QIHelper.QIAppmode == QIAppMode.LPP)
                    {
                        TD6_2_Verify_Transfer_Phase = new QITestResult("TD 6_2_25 : Verify Power transfer Phase", 1);
                        TD6_2_Step_to_Target_LoadPower = new QITestResult("TD 6_2_25 : Step to Target Load Power", 2);
                        TD6_2_Verify_CE_packets = new QITestResult("TD 6_2_25 : Verify CE packets", 3);
                        TD6_2_Monitor_Load_voltage = new QITestResult("TD 6_2_25 : Monitor Load Voltage", 4);
                        TD6_2_Verify_Potential_Load_Power = new QITestResult("TD 6_2_25 : Verify Potential Load Power from Ptx to Self-Declaration Form", 5);
                    }




                    //Extracting cycle to check if it transferred power
                    double TargetPowerValue = 144 / QIHelper.PotentialPowerValue;

                    // Get the Step 3 for 5 W atleast for 20 s 
                    //(because verify this phase will take 42 packets, est 10 sec per packets),
                    //instead checking for step 4 which will take too long.
                    QIPhaseControl qIPhase = m_ObjComm.objhelper.GetExpectedQIphaseWithLoad(qIvalidationhelper, Phase_Type.Maximum_Power, 0, 70,  TargetPowerValue);
                    // A null phase reports only the transfer-phase sub-result, as MANUAL; the
                    // potential-power check and everything after it are skipped.
                    if (qIPhase != null)
                    {

                        //Verify Power transfer phase & potential load power
                        TD6_2_Verify_Transfer_Phase.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(TD6_2_Verify_Transfer_Phase, true);


                        //Verify potential load power from PTx
                        //get gp msg
                        QIMsg msg = m_ObjComm.objhelper.GetExpectedQIMessage(qIvalidationhelper.qIMsgs, MsgType.DisplayRequest, MsgDecodedEnum.DisplayBufferSize, -1);
                        if (msg != null)
                        {
                            QIMsgElement msgele = m_ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.DisplayBufferSize);
                            // The decoded value is halved and compared exactly with the advertised
                            // power. For example, 32 becomes 16 and passes only if
                            // PotentialPowerValue is 16. Any mismatch gives MANUAL, not FAIL.
                            if ((msgele.DecodedVal / 2d) == QIHelper.PotentialPowerValue)
                            {
                                TD6_2_Verify_Potential_Load_Power.UpdateTestResult(TestResult.PASS);
                                TD6_2_Verify_Potential_Load_Power.UpdateTestDesc($"The potential Load power retrieved from PT is [{(msgele.DecodedVal / 2d)}W] equal to the advertised Potential Load Power level [{QIHelper.PotentialPowerValue}W]");
                            }
                            else
                            {
                                TD6_2_Verify_Potential_Load_Power.UpdateTestResult(TestResult.MANUAL);
                                TD6_2_Verify_Potential_Load_Power.UpdateTestDesc($"The potential Load power retrieved from PT is [{(msgele.DecodedVal / 2d)}W] not equal to the advertised Potential Load Power level [{QIHelper.PotentialPowerValue}W]");
                            }
                        }
                        else { TD6_2_Verify_Potential_Load_Power.UpdateTestResult(TestResult.MANUAL); TD6_2_Verify_Potential_Load_Power.UpdateTestDesc("Tester unable to send SRQ/gp packet."); }
                        // This sub-result is added whether or not the message was found.
                        qITest.AddTest(TD6_2_Verify_Potential_Load_Power, true);

                        //Step to Target load power.
                        //Required attempts to fail,outside seek msgs from FW (after SR2, SS)
                        List<AssersionMsg> test = qIvalidationhelper.FWassersionMsgs.FindAll(o => o.dStartTime > qIPhase.qIMsgs.First().dStartTime);
                        // A null result goes to the MANUAL branch below, which skips the CE check
                        // and the voltage check.
                        AssersionMsg loadmsgobj = m_ObjComm.objhelper.GetloadMessage(test, TargetPowerValue, EloadMode.SinglePulse);
                        if (loadmsgobj != null)
                        {
                            double dsign = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)DataSource.Isense, loadmsgobj.dStartTime, 0.001, "");
                            double dVrect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, loadmsgobj.dStartTime, 0.001, "");
                            TD6_2_Step_to_Target_LoadPower.UpdateTestResult(TestResult.PASS);
                            // The target value is printed with at most two decimals, while the
                            // measurement below stores its full ToString form.
                            TD6_2_Step_to_Target_LoadPower.UpdateTestDesc("TPR_MP1B Switched its load to " + TargetPowerValue.ToString("0.##") + "ohms at " + StaticHelpers.FormatTime(loadmsgobj.dStartTime, Units.MILLI));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TD6_2_Step_to_Target_LoadPower, loadmsgobj.GlobalPktIndex, loadmsgobj.dStartTime, loadmsgobj.dStopTime);
                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", loadmsgobj.dStartTime.ToString(), TargetPowerValue.ToString(), (Measurement_Unit)1, "None"));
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
                                // example, a stop at 300 and a start at 190 differ by 110, which
                                // is below 117.6, so the result is set to MANUAL. The loop below
                                // still runs, and a sample above 13.7 replaces that MANUAL with
                                // FAIL.
                                if (qIPhase.qIMsgs.Last().dStopTime - CeInRange.dStartTime < 117.6)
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
                                    // The first sample above 13.7 fails the sub-result, records
                                    // that sample and ends the loop; exactly 13.7 does not fail.
                                    if (dVlmid > 13.7)
                                    {
                                        TD6_2_Monitor_Load_voltage.UpdateTestDesc("BSUT exceeded 13.7V measured Vr is " + dVlmid.ToString("0.0000") + "V at " + StaticHelpers.FormatTime(obj.dStopTime + 0.1, Units.MILLI));
                                        TD6_2_Monitor_Load_voltage.UpdateTestResult(TestResult.FAIL);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD6_2_Monitor_Load_voltage, obj.GlobalPktIndex, obj.dStartTime, obj.dStopTime);
                                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", obj.dStopTime.ToString(), dVlmid.ToString(), (Measurement_Unit)2, "None"));
                                        break;
                                    }
                                }
                                // When no sample exceeded the limit and the BSUT did not detach
                                // early, the last value sampled is stored as the measurement.
                                if (TD6_2_Monitor_Load_voltage.TestResult != TestResult.FAIL && TD6_2_Monitor_Load_voltage.TestResult != TestResult.MANUAL)
                                {
                                    TD6_2_Monitor_Load_voltage.UpdateTestResult(TestResult.PASS);
                                    TD6_2_Monitor_Load_voltage.UpdateTestDesc("BSUT does not exceeded 13.7V in Step6.");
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
                        else //TPR_1F unable to swithc its load after BSUT trasfered power/Bsut detched while switching load in seek steps
                        {
                            TD6_2_Step_to_Target_LoadPower.UpdateTestResult(TestResult.MANUAL);
                            // On this path the CE and voltage sub-results are not added to qITest,
                            // but the potential-power result added above remains.
                            TD6_2_Step_to_Target_LoadPower.UpdateTestDesc("TPR_MP1B unable to switch its load to " + TargetPowerValue.ToString("0.##") + "ohms.verify setup and re-run.");
                            qITest.AddTest(TD6_2_Step_to_Target_LoadPower, true);

                        }
                    }
                    else
                    {
                        // When no phase is found, this is the only sub-result added.
                        TD6_2_Verify_Transfer_Phase.UpdateTestResult(TestResult.MANUAL);
                        TD6_2_Verify_Transfer_Phase.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with minimum CE packets and unable to switch to Target load power.");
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
