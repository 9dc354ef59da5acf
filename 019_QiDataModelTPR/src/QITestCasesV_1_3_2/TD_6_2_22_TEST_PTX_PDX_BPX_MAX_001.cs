/*
 * Runs and grades a check in which the tester steps to an 8.7 ohm load on the CTT7_PDX coil and
 * watches whether the rectified voltage later goes above 7.5 V. ExecuteTestcase prepares the
 * tester, turns on CEFixedSlowIncreamenetEnable for the capture, waits on the status messages from
 * AddStatusMsgs and stores the captured packets in qIvalidationhelpers. It then turns that setting
 * off again. ValidateTest() grades only the first stored capture through its overload, which
 * chains four subtests: power transfer phase, the 8.7 ohm switch, at least 40 control error
 * packets holding -1, 0 or 1, and a voltage scan after TurnOnProcedureFinish. An exception inside
 * the overload is logged, and any subtests not yet added are lost.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System;
using System.Security.Cryptography.X509Certificates;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_6_2_22_TEST_PTX_PDX_BPX_MAX_001 : iTestCase
    {
        #region "Local variables"
        /// <summary>
        /// The ObjComm property reads and writes this same field, so both names below refer to one
        /// object.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Appended to by each selected ExecuteTestcase run and never cleared; ValidateTest grades
        /// only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion
        #region"constructor"
        public TD_6_2_22_TEST_PTX_PDX_BPX_MAX_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion


        #region"Public Method/Functions "


        /// <summary>
        /// To Set Up the test case for Execution
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool ExeTestCasebool = false;

            m_ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The operator prompt comes first, then the previous test case is cleared and the
                // coil selected before StartTestCase_V_1_3 starts the run.
                FWAppObj.FWHost.ShowMessage("If PT has External Power Supply, ensure to apply 10w or more rated external power.");
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.COIL_CTT7_PDX, true);
                // Enabled only for this capture; the call after the if block turns it off whether
                // or not the test was selected.
                m_ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(true, true);
                m_ObjComm.StartTestCase_V_1_3(23, CoilType.COIL_CTT7_PDX, SectionID.SEC_6_1_2, false, false);
                m_ObjComm.Pol_UserInteractions(TestAction.Start_Test_Case);
                m_ObjComm.Pol_UserInteractions(TestAction.Capture_Status_Msgs, CoilType.COIL_CTT7_PDX);
                // The return value is ignored; the next line stores the updated messages whatever
                // this wait produced.
                m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._10_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.COIL_CTT7_PDX));

            }
            // Runs for selected and unselected tests alike, so the setting is cleared before
            // Stop_Service every time.
            m_ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(false, false);
            m_ObjComm.Stop_Service(testCase.TestId);


            return ExeTestCasebool;
        }

        public bool ValidateTest()
        {
            bool boolVal = false;

            // Without any capture the whole test is reported as EquipmentError.
            if (qIvalidationhelpers.Count > 0)
            {

                ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }

            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.EquipmentError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return boolVal;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool boolVal = false;

            QITestResult qiTestcasePhase, qiTestcase2024, qiTestcaseCE, measureVR;
            // An exception anywhere below is written to the debug logger and the method returns
            // normally, so subtests built but not yet added never reach qITest.
            try
            {
                qiTestcasePhase = new QITestResult($"TD 6_2_22 : Verify Power transfer Phase", 1);
                qiTestcase2024 = new QITestResult($"TD 6_2_22 : Step to Target Load Power", 2);
                qiTestcaseCE = new QITestResult($"TD 6_2_22 : Verify CE packets", 3);
                measureVR = new QITestResult($"TD 6_2_22 : Monitor Load Voltage", 4);
                // Labels use TD 6_2_22 by default and TD 6_2_23 in EPP app mode, with the same
                // indices.
                if (QIHelper.QIAppmode == QIAppMode.EPP)
                {
                    qiTestcasePhase = new QITestResult($"TD 6_2_23 : Verify Power transfer Phase", 1);
                    qiTestcase2024 = new QITestResult($"TD 6_2_23 : Step to Target Load Power", 2);
                    qiTestcaseCE = new QITestResult($"TD 6_2_23 : Verify CE packets", 3);
                    measureVR = new QITestResult($"TD 6_2_23 : Monitor Load Voltage", 4);
                }
                // Requires a power transfer phase found with the 8.7 ohm load; its first and last
                // packets bound the later searches.
                if (m_ObjComm.objhelper.GetExpectedQIphaseWithLoad(qIvalidationhelper, Phase_Type.Power_transfer_Phase, 0, 70, 8.7) is QIPhaseControl qIPhase)
                {
                    qiTestcasePhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qiTestcasePhase);
                    // Only assertions starting after the phase's first packet are searched, so a
                    // load switch before the phase is not picked up.
                    if (ObjComm.objhelper.GetloadMessage(qIvalidationhelper.FWassersionMsgs.FindAll(x => x.dStartTime > qIPhase.qIMsgs.First().dStartTime), 8.7, EloadMode.CR_Mode, -1) is AssersionMsg loadMsg)
                    {
                        double load87 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Vinv, loadMsg.dStartTime, 0.001);
                        double load87volt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, loadMsg.dStartTime, 0.001);
                        qiTestcase2024.UpdateTestResult(TestResult.PASS);
                        qiTestcase2024.UpdateTestDesc($"TPR_1B Switched its load to 8.7ohms at {loadMsg.dStartTime.FormatTime(Units.MILLI)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestcase2024, loadMsg.GlobalPktIndex, loadMsg.dStartTime, loadMsg.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(QIMeasurements.Load_Resistance, loadMsg.dStartTime.ToString(), "8.7", Measurement_Unit.Ohm, "None"));
                        qITest.AddTest(qiTestcase2024);
                        // Asks for CE packets holding -1, 0 or 1 from the load switch's message
                        // index, with 40 as the count; fewer than 40 gives EquipmentError rather
                        // than FAIL, and a null result skips both the CE and the voltage subtests.
                        if (m_ObjComm.objhelper.GetCEMsgswithExpectedValues(qIPhase.qIMsgs, loadMsg.iMsgInd, new List<int>() { -1, 0, 1 }, 40) is List<QIMsg> CElist)
                        {
                            if (CElist.Count >= 40)
                            {
                                qiTestcaseCE.UpdateTestResult(TestResult.PASS);
                                qiTestcaseCE.UpdateTestDesc("Tester sent 40 CE packets containing -1,0,1");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestcaseCE, CElist.First().GlobalPktIndex, CElist.First().dStartTime, CElist.Last().dStopTime);
                            }
                            else
                            {
                                qiTestcaseCE.UpdateTestResult(TestResult.EquipmentError);
                                qiTestcaseCE.UpdateTestDesc("Tester unable to send atleast 40 CE packets containing -1,0,1");
                            }
                            qITest.AddTest(qiTestcaseCE);
                            double avevrect = 0;
                            // The TurnOnProcedureFinish assertion must start strictly between the
                            // first and last packet starts of the phase; the voltage scan only
                            // looks at packets after it.
                            if (qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.TurnOnProcedureFinish && x.dStartTime < qIPhase.qIMsgs.Last().dStartTime && x.dStartTime > qIPhase.qIMsgs.First().dStartTime) is AssersionMsg CeInRange)
                            {
                                // If the phase ends less than 120 s after that assertion,
                                // EquipmentError is set here, but the scan below still runs and
                                // calls UpdateTestResult itself.
                                if (qIPhase.qIMsgs.Last().dStopTime - CeInRange.dStartTime < 2 * 60)
                                {
                                    measureVR.UpdateTestResult(TestResult.EquipmentError);
                                    measureVR.UpdateTestDesc("BSUT detached while regulating voltage in final step");
                                }
                                // List.FindAll returns an empty list rather than null, so this
                                // block always runs; with no matching packets the loop is skipped,
                                // recMsgs.Last() throws, the catch logs it and measureVR is never
                                // added.
                                if (qIPhase.qIMsgs.FindAll(x => x.msgType == MsgType.Signal_Strength && x.dStartTime > CeInRange.dStartTime) is List<QIMsg> recMsgs)
                                {
                                    foreach (var item in recMsgs)
                                    {
                                        // Samples 100 ms after each signal strength packet ends,
                                        // with 0.01 as the span; a packet ending at 200.00 s is
                                        // sampled at 200.10 s, and a reading of 7.6 passes and
                                        // ends the scan.
                                        avevrect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, item.dStopTime + 0.1, 0.01);
                                        if (avevrect > 7.5)
                                        {
                                            measureVR.UpdateTestDesc($"BSUT exceeded 7.5V measured Vr is {avevrect.ToString("0.0000")}V at {(item.dStopTime + .1).FormatTime(Units.MILLI)}");
                                            measureVR.UpdateTestResult(TestResult.PASS);
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(measureVR, item.GlobalPktIndex, item.dStartTime, item.dStopTime);
                                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(QIMeasurements.Rectified_Voltage, item.dStopTime.ToString(), avevrect.ToString(), Measurement_Unit.Volt, "None"));
                                            break;
                                        }
                                    }
                                    if (measureVR.TestResult != TestResult.PASS)
                                    {
                                        // The logged measurement is the last sample taken, 100 ms
                                        // after the final signal strength packet.
                                        measureVR.UpdateTestResult(TestResult.FAIL);
                                        measureVR.UpdateTestDesc($"BSUT does not exceeded 7.5V in Step5.");
                                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(QIMeasurements.Rectified_Voltage, (recMsgs.Last().dStopTime + 0.1).ToString(), avevrect.ToString(), Measurement_Unit.Volt, "None"));
                                    }
                                }

                            }
                            else
                            {
                                // Reached when no TurnOnProcedureFinish assertion lies inside the
                                // phase.
                                measureVR.UpdateTestResult(TestResult.EquipmentError);
                                measureVR.UpdateTestDesc("TPR unable to send CE's with (0 ~ 3) for attempting Ul");
                            }
                            qITest.AddTest(measureVR);

                        }
                    }
                    else

                    {
                        qiTestcase2024.UpdateTestResult(TestResult.EquipmentError);
                        qiTestcase2024.UpdateTestDesc("TPR_1B unable to switch its load to 8.7 ohms.verify setup and re-run.");
                        qITest.AddTest(qiTestcase2024);
                    }
                }
                else
                {
                    qiTestcasePhase.UpdateTestResult(TestResult.EquipmentError);
                    qiTestcasePhase.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with minimum CE packets and unable to switch to Target load power, Verify the setup and rerun");
                    qITest.AddTest(qiTestcasePhase);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "  --> " + "ValidateTest()" + ex?.ToString());
            }
            return boolVal;
        }

        /// <summary>
        /// Builds the status elements handed to waitforvalidMsgs: a signal strength packet, then
        /// leaving the identification phase with 8.7 ohms drawn; 2 is passed to StatusMessage with
        /// the two elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMsg1 = new StatusMessageElement(MsgType.Signal_Strength, false, 1, MsgDecodedEnum.Signal_Strength);
            statusMsg1.strReceivedExpData = $"Tester established Communication with BSUT, Monitor Load voltage.";
            statusMsg1.strNotreceivedExpData = $"Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(statusMsg1);

            StatusMessageElement statusMsg2 = new StatusMessageElement(MsgType.OutofIdentificationPhase, true, 2, MsgDecodedEnum.Signal_Strength);
            statusMsg2.EloadinOhms = 8.7;
            statusMsg2.strReceivedExpData = $"Tester draws Load of 8.7 ohms.";
            statusMessageElements.Add(statusMsg2);

            StatusMessage msg = new StatusMessage(statusMessageElements, 2);
            return msg;
        }

        #endregion

        #region "Properties"

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// The setter replaces the list, so assigning a new one before ExecuteTestcase changes what
        /// ValidateTest grades.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #endregion
    }
}
