/*
 * Runs and then grades an over-voltage check: the tester switches to a first load and then to 2400
 * ohms, and the rectified voltage is checked around and after that second switch. ExecuteTestcase
 * drives the capture using the status messages from AddStatusMsgs and stores the captured packets
 * as a QIvalidationhelper in qIvalidationhelpers. ValidateTest() grades only the first stored
 * helper through its overload. The overload chains the checks: power transfer phase, a first load
 * computed from the hold-off time, the 2400 ohm switch, the rectified voltage, and the control
 * error packets between the two switches. Each check becomes a numbered QITestResult added to the
 * caller's result object, and a missing phase or load switch ends the chain with EquipmentError.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;
using System.Threading;
using System.Reflection.Emit;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Keeps the tester connection, the test case details and the captured packet sets as instance
    /// state, so ExecuteTestcase has to run on the same instance before ValidateTest has anything
    /// to grade.
    /// </summary>
    internal class TD_6_2_21_PTX_POW_OVP_EPP_3_OverVoltage_Protection : iTestCase
    {
        #region "Local variables"
        /// <summary>
        /// Set from QI_TesterCommCfg.GetTesterCommCfgObject in the constructor; the ObjComm
        /// property reads and writes this same field, so m_ObjComm and ObjComm below refer to one
        /// object.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Each ExecuteTestcase run on a selected test appends one helper here and nothing clears
        /// the list, so repeated runs accumulate while ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Shown to the operator as the first load by AddStatusMsgs and overwritten by ValidateTest
        /// with the computed load; ExecuteTestcase builds the status messages before any
        /// validation, so a first run on a new instance shows QIHelper.PotentialPowerValue.
        /// </summary>
        double FirstLoad_Status_Msg = QIHelper.PotentialPowerValue;
        #endregion
        #region"constructor"
        public TD_6_2_21_PTX_POW_OVP_EPP_3_OverVoltage_Protection()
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

            // Stop_Service at the end runs whether or not the test is selected, so this start is
            // always paired with a stop.
            m_ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // An unselected test captures nothing, leaving qIvalidationhelpers empty so
            // ValidateTest reports EquipmentError.
            if (testCase.TestResultObject.m_IsSelected)
            {
                m_ObjComm.StartTestCase_V_1_3(22, CoilType.COIL_CTT5_QI, SectionID.SEC_6_1_2, true, true);
                m_ObjComm.Pol_UserInteractions(TestAction.Start_Test_Case);
                m_ObjComm.Pol_UserInteractions(TestAction.Capture_Status_Msgs, CoilType.COIL_CTT5_QI);
                // The return value is ignored; the next line fetches and stores the updated
                // messages whatever this wait produced.
                m_ObjComm.waitforvalidMsgs(60, 300, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.COIL_CTT5_QI));

            }

            m_ObjComm.Stop_Service(testCase.TestId);


            return ExeTestCasebool;
        }

        public bool ValidateTest()
        {
            bool boolVal = false;

            // Only the first captured set is graded; later sets appended by repeated runs are
            // ignored.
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
        /// <summary>
        /// Each check depends on the one before: times from one step bound the packet and voltage
        /// windows of the next, so a missing load switch stops the chain there with EquipmentError.
        /// Subtests are added to testobj in the order they are decided, not by their numbers, so
        /// the CE subtest (2) lands after subtest 4.
        /// </summary>
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool boolVal = false;
            // Labels use TD 6_2_21 by default; in EPP app mode they are rebuilt with TD 6_2_22 and
            // the same indices.
            QITestResult qiTestcasePhase = new QITestResult($"TD 6_2_21 : Verify Power Transfer Phase", 1);
            QITestResult qiTestcaseCE = new QITestResult($"TD 6_2_21 : Verify control error packets ", 2);
            QITestResult qiTestcaseLoad1 = new QITestResult($"TD 6_2_21 : set TPR to First load", 3);
            QITestResult qiTestcaseRect1 = new QITestResult($"TD 6_2_21 : Monitor Rectfied Voltage through out the recording", 4);
            QITestResult qiTestcaseLoad2400 = new QITestResult($"TD 6_2_21 : set TPR to 2.4K ohm Load", 5);
            QITestResult qiTestcaseRect2 = new QITestResult($"TD 6_2_21 : Monitor Rectfied Voltage After switching load", 6);
            QITestResult qiTestcaseRectafter = new QITestResult($"TD 6_2_21 : Switch 2.4K ohm within 1ms", 7);
            QITestResult qiTestcaseRectLoad = new QITestResult($"TD 6_2_21 : Measure Rectified voltage before and after the 2.4K ohm load", 8);
            if (QIHelper.QIAppmode == QIAppMode.EPP)
            {
                qiTestcasePhase = new QITestResult($"TD 6_2_22 : Verify Power Transfer Phase", 1);
                qiTestcaseCE = new QITestResult($"TD 6_2_22 : Verify control error packets ", 2);
                qiTestcaseLoad1 = new QITestResult($"TD 6_2_22 : set TPR to First load", 3);
                qiTestcaseRect1 = new QITestResult($"TD 6_2_22 : Monitor Rectfied Voltage through out the recording", 4);
                qiTestcaseLoad2400 = new QITestResult($"TD 6_2_22 : set TPR to 2.4K ohm Load", 5);
                qiTestcaseRect2 = new QITestResult($"TD 6_2_22 : Monitor Rectfied Voltage After switching load", 6);
                qiTestcaseRectafter = new QITestResult($"TD 6_2_22 : Switch 2.4K ohm within 1ms", 7);
                qiTestcaseRectLoad = new QITestResult($"TD 6_2_22 : Measure Rectified voltage before and after the 2.4K ohm load", 8);
            }

            // A power transfer phase must be found in the capture; its index is then used to look
            // back for the identification and configuration phase.
            if (m_ObjComm.objhelper.GetExpectedQIphaseWithLoad(QiPktData, Phase_Type.Power_transfer_Phase, 0, 0, 2400) is QIPhaseControl Status_msg_Did_Phase)
            {

                qiTestcasePhase.UpdateTestResult(TestResult.PASS);

                testobj.AddTest(qiTestcasePhase);
                // The first load starts at QIHelper.PotentialPowerValue and becomes half the
                // decoded Hold_Off_Time when the identification and configuration phase before
                // this power transfer phase holds a MaxHoldOffTime packet.
                double load = QIHelper.PotentialPowerValue;
                var previosPhase = m_ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, Status_msg_Did_Phase.index);
                if (previosPhase is not null)
                {
                    var rpmsg = previosPhase.qIMsgs.Find(x => x.msgType == MsgType.MaxHoldOffTime);
                    if (rpmsg is not null)
                    {
                        load = ObjComm.objhelper.GetQIdecodedElement(rpmsg.iMsgElements, MsgDecodedEnum.Hold_Off_Time).DecodedVal / 2;
                    }
                }
                // Turns the value into ohms with a floor of 20: a decoded hold-off of 20 gives
                // load 10, and 100/10 = 10 is below 20, so 20 is used; a decoded hold-off of 10
                // gives load 5, and 100/5 = 20 is passed to getUptoNvaluesInDouble with 3. A load
                // of 0 makes 100/load positive infinity, which is not below 20.
                if (100 / load < 20)
                {
                    load = 20;
                }
                else
                {
                    load = ObjComm.objhelper.getUptoNvaluesInDouble(100 / load, 3);
                }

                // Stored so a later AddStatusMsgs call on this instance reports the load actually
                // used.
                FirstLoad_Status_Msg = load;
                // Finds the tester's assertion for switching to the computed load in
                // constant-resistance mode; its start time is later the lower bound of the control
                // error window.
                if (ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, load, EloadMode.CR_Mode, -1) is AssersionMsg asrload)
                {

                    qiTestcaseLoad1.UpdateTestResult(TestResult.PASS);
                    qiTestcaseLoad1.UpdateTestDesc($"TPR_MP1A Switched its load to {load} ohms. observed at {asrload.dStartTime.FormatTime(Units.MILLI)}");
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestcaseLoad1, asrload.GlobalPktIndex, asrload.dStartTime, asrload.dStopTime);
                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(QIMeasurements.Load_Resistance, asrload.dStartTime.ToString(), load.ToString(), Measurement_Unit.Ohm, "None"));
                    testobj.AddTest(qiTestcaseLoad1);

                    // set load on 2400
                    if (ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, 2400, EloadMode.CR_Mode, load) is AssersionMsg asr2400)
                    {
                        qiTestcaseLoad2400.UpdateTestResult(TestResult.PASS);

                        qiTestcaseLoad2400.UpdateTestDesc($"TPR_MP1A Switched its load to 2.4Kohms. Observed at {asr2400.dStartTime.FormatTime(Units.MILLI)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestcaseLoad2400, asr2400.GlobalPktIndex, asr2400.dStartTime, asr2400.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(QIMeasurements.Load_Resistance, asr2400.dStartTime.ToString(), "2400", Measurement_Unit.Ohm, "None"));
                        testobj.AddTest(qiTestcaseLoad2400);
                        // Averages the rectified voltage over the span from 1 s before to 1 s
                        // after the 2400 ohm switch; avedv must reach 20 V for subtest 4 to pass.
                        FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, asr2400.dStartTime - 1, asr2400.dStartTime + 1, out double mindv, out double avedv);
                        if (avedv >= 20)
                        {
                            qiTestcaseRect1.UpdateTestResult(TestResult.PASS);
                            qiTestcaseRect1.UpdateTestDesc($"TPR regulated Rectified voltage Vr to [20V], Measured regulated Voltage is {avedv.FormatVolt(Units.VOLTS, 3)}");
                        }
                        else
                        {
                            qiTestcaseRect1.UpdateTestResult(TestResult.FAIL);
                            qiTestcaseRect1.UpdateTestDesc($"TPR Could not regulate Rectified voltage Vr to [20V], Measured regulated Voltage is {avedv.FormatVolt(Units.VOLTS, 3)}");
                        }
                        // Logged at the window start, 1 s before the switch, whether subtest 4
                        // passed or failed.
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(QIMeasurements.Rectified_Voltage, (asr2400.dStartTime - 1).ToString(), avedv.ToString(), Measurement_Unit.Volt, "None"));
                        testobj.AddTest(qiTestcaseRect1);

                        // Verify CE
                        if (m_ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QiPktData.qIMsgs, MsgType.Control_Error).FindAll(x => x.dStartTime < asr2400.dStartTime).FindAll(x => x.dStartTime > asrload.dStartTime).FindAll(x => x.phaseType == Phase_Type.Power_transfer_Phase) is List<QIMsg> celst2)
                        {
                            int count = 0;
                            foreach (var item in celst2)
                            {
                                if (item.dStartTime > asrload.dStartTime && item.dStartTime < asr2400.dStartTime)
                                {
                                    var ce = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.CE);
                                    // Only decoded CE values of -1, 0 and 1 are counted.
                                    if (ce.DecodedVal == 1 || ce.DecodedVal == 0 || ce.DecodedVal == -1)
                                    {
                                        count++;
                                    }
                                }
                            }
                            // At least 10 such packets pass; fewer gives EquipmentError rather
                            // than FAIL.
                            if (count >= 10)
                            {
                                qiTestcaseCE.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                qiTestcaseCE.UpdateTestResult(TestResult.EquipmentError);
                            }
                            qiTestcaseCE.UpdateTestDesc($"Tester sent {count} CE's with -1,0 and 1 CE values before applying 2.4K ohm.");
                            testobj.AddTest(qiTestcaseCE);
                        }

                        // Vrect after step 2 packets
                        avedv = 0;
                        // If the first packet after the 2400 ohm switch is a Signal_Strength
                        // packet, the scan is skipped and subtest 6 fails as a detach; with no
                        // later packet at all, the scan still runs.
                        var asrdet = QiPktData.qIMsgs.Find(x => x.dStartTime > asr2400.dStartTime);
                        if (asrdet is null || asrdet.msgType != MsgType.Signal_Strength)
                        {
                            // The scan stops at the first signal strength packet after the switch
                            // or at 1 s after the switch; only packets later than 0.5 s after the switch are
                            // sampled.
                            foreach (var item in QiPktData.qIMsgs)
                            {
                                if (item.msgType == MsgType.Signal_Strength && item.dStartTime > asr2400.dStartTime)
                                {
                                    break;
                                }
                                if (item.dStartTime >= asr2400.dStartTime + 1)
                                {
                                    break;
                                }
                                // Example: a switch at 10.0 s samples only packets starting after
                                // 10.5 s and before 11.0 s, each averaged from 30 ms after its
                                // start, with 0.1 as the second argument.
                                if (item.dStartTime > asr2400.dStartTime + 0.5)
                                {
                                    avedv = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, item.dStartTime + 0.03, 0.1);
                                    // The first sample above 16 V passes subtest 6, logs its
                                    // measurement and ends the scan.
                                    if (avedv > 16)
                                    {
                                        qiTestcaseRect2.UpdateTestDesc($"Load voltage exceeded 16V measured Vr is {avedv.FormatVolt(Units.VOLTS, 3)} at {(item.dStartTime + 0.01).FormatTime(Units.MILLI)}");
                                        qiTestcaseRect2.UpdateTestResult(TestResult.PASS);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestcaseRect2, item.GlobalPktIndex, item.dStartTime, item.dStartTime);
                                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(QIMeasurements.Rectified_Voltage, item.dStartTime.ToString(), avedv.ToString(), Measurement_Unit.Volt, "None"));
                                        break;
                                    }

                                }
                            }

                            // Reached without a PASS when no sampled packet exceeded 16 V or no
                            // packet fell inside the sampled window.
                            if (qiTestcaseRect2.TestResult != TestResult.PASS)
                            {
                                qiTestcaseRect2.UpdateTestResult(TestResult.FAIL);
                                qiTestcaseRect2.UpdateTestDesc($"Load voltage does not exceed 16V at any time in between data packets from 500 ms after switching to 2.4Kohms");
                            }
                        }
                        else
                        {
                            qiTestcaseRect2.UpdateTestResult(TestResult.FAIL);
                            qiTestcaseRect2.UpdateTestDesc($"BSUT detached after applying 2.4K ohm.");
                        }
                        testobj.AddTest(qiTestcaseRect2);
                    }
                    else

                    {
                        // A failed 2400 ohm switch is recorded on the rectified voltage subtest
                        // (4), not on subtest 5, and subtests 2, 6, 7 and 8 are never added.
                        qiTestcaseRect1.UpdateTestResult(TestResult.EquipmentError);
                        qiTestcaseRect1.UpdateTestDesc("TPR_MP1A could not switched its load to 2400 ohms.verify setup and re-run.");
                        testobj.AddTest(qiTestcaseRect1);

                    }

                }
                else
                {
                    // Without the first-load switch, nothing after it is checked and only subtests
                    // 1 and 3 are added.
                    qiTestcaseLoad1.UpdateTestResult(TestResult.EquipmentError);
                    qiTestcaseLoad1.UpdateTestDesc($"Tester failed to apply  {load} ohm.verify setup and re-run.");
                    testobj.AddTest(qiTestcaseLoad1);

                }



            }
            else
            {
                // Without a power transfer phase no other subtest is added.
                qiTestcasePhase.UpdateTestDesc("Power Transmitter failed to enter Power transfer phase with load of 2400 ohms.\"");
                qiTestcasePhase.UpdateTestResult(TestResult.EquipmentError);
                testobj.AddTest(qiTestcasePhase);

            }

            return (boolVal);
        }
        /// <summary>
        /// Builds the status elements handed to waitforvalidMsgs: a signal strength packet, then
        /// leaving the identification phase at the first load, then at 2400 ohms; 3 is passed to
        /// StatusMessage with the three elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMsg1 = new StatusMessageElement(MsgType.Signal_Strength, false, 1, MsgDecodedEnum.Signal_Strength);
            statusMsg1.strReceivedExpData = $"Tester established Communication with BSUT.";
            statusMsg1.strNotreceivedExpData = $"Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(statusMsg1);

            StatusMessageElement statusMsg2 = new StatusMessageElement(MsgType.OutofIdentificationPhase, true, 2, MsgDecodedEnum.Signal_Strength);
            // Read from the field when this method runs, so it reflects the last ValidateTest on
            // this instance, or QIHelper.PotentialPowerValue before any.
            statusMsg2.EloadinOhms = FirstLoad_Status_Msg;
            statusMsg2.strReceivedExpData = $"Tester draws Load of {FirstLoad_Status_Msg} ohms.";
            statusMessageElements.Add(statusMsg2);

            StatusMessageElement statusMsg3 = new StatusMessageElement(MsgType.OutofIdentificationPhase, true, 3, MsgDecodedEnum.Signal_Strength);
            statusMsg3.EloadinOhms = 2400;
            statusMsg3.strReceivedExpData = $"Tester draws Load of 2400 ohms.";
            statusMessageElements.Add(statusMsg3);

            StatusMessage msg = new StatusMessage(statusMessageElements, 3);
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
        /// The setter replaces the list, so assigning a new list before ExecuteTestcase changes
        /// what ValidateTest grades.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
    }
}
