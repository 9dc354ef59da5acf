/*
 * Runs one Qi power control test case against a transmitter and then grades what was captured.
 * ExecuteTestcase starts the tester service and guides the coil placement. It waits on the Power
 * Transfer Phase criterion built by AddStatusMsgs and appends a snapshot of the captured messages
 * to qIvalidationhelpers. ValidateTest() reads the first stored helper and runs the overload,
 * which appends subtest results to the test result object in order: rectified voltage near 7 V,
 * signal strength, the identification/configuration phase, the CE -60 packet and five rectified
 * voltage samples taken after it. ExecuteTestcase must therefore run before ValidateTest, or
 * validation reports INCOMPLETE.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Test Case to verify the digitally or analog messages sent by TPR (Transmitter Under Test) that specify 
    /// the power control plan along with Control Error Packet.
    /// External Applied Load:Constant Power;7.0 V on the rectifier output;Time Profile of External Applied Load;Nominal
    /// </summary>
    class TD_6_2_3_Power_Control : iTestCase
    {

        /// <summary>
        /// Tester communication object shared by every step; it is assigned in the constructor and
        /// used for service control, user prompts, message capture, phase lookups and the
        /// measurement list.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Filled by ExecuteTestcase with one entry per selected run and read by ValidateTest,
        /// which only uses the entry at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_6_2_3_Power_Control()
        {
            // The constructor fetches the comm object and creates an empty helper list, so
            // ValidateTest can read Count without a null check.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Starts the test case on the Tester and asks the user to orient the coil.
        /// Waits until the Tester has entered the Power Transfer Phase and stores the captured messages for validation.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool execute_result = false;
            // Start_Service and Stop_Service bracket the run with the same test id, and
            // Stop_Service runs whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // When the test is not selected nothing is added to qIvalidationhelpers, so a later
            // ValidateTest takes the INCOMPLETE branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // This coil type goes to StartTestCase_V_1_3, the Orienting prompt and the stored
                // helper, so all three describe the same coil.
                var m_loadType = CoilType.COIL_9FIN;

                ObjComm.StartTestCase_V_1_3(3,
                    m_loadType, SectionID.Ping_Phase, false, true, null, false, -1, true);

                //put the coil on charging surface
                ObjComm.Pol_UserInteractions(TestAction.OrientingData, CoilType.COIL_15FlatSheilded_Short, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Orienting, m_loadType, true, true);

                // Passes the status criteria from AddStatusMsgs (any Control Error in the Power
                // Transfer Phase) together with the current firmware message update count.
                ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The messages are taken after the wait so that the snapshot holds the Power
                // Transfer Phase that the validation searches for.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), m_loadType));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return execute_result;
        }


        /// <summary>
        /// Validates the Test case
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool val_result = false;

            // Only the first helper is graded, even if repeated runs have appended more.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-submits the result object's own TestResult after the overload has added its
                // subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Without captured messages no subtests are added and the case is marked
                // INCOMPLETE with a re-run hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, verify setup and re-run", -1);
            }
            return val_result;
        }

        /// <summary>
        /// Validating the Data captured by Tester with specified value.
        /// Make sure TPR power levels aree met for the operating region that was selected.
        /// </summary>
        /// <param name="testobj">Test Result object that has list QIsubtest object, a particular result object for each specified value</param>
        /// <param name="QipktData">Packet captured by Tester</param>
        /// <returns>If completed, the return true. Either return false</returns>
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QipktData)
        {
            bool result = false;
            // The second constructor argument numbers each subtest from 1 to 12, in the order
            // their checks appear in this method.
            QITestResult digitalmesgrslt = new QITestResult("TD 6_2_3 : Establish communication with BSUT to a rectified voltage Vr=7V.", 1);
            QITestResult signalstrengthpktref = new QITestResult("TD 6_2_3 : Verify Signal strength packet", 2);
            QITestResult IdntfctnCfgPktref = new QITestResult("TD 6_2_3 : Verify Identification packet", 3);
            QITestResult PCHOffpktref = new QITestResult("TD 6_2_3 : Verify Power control hold off Packet", 4);
            QITestResult Cfgpktref = new QITestResult("TD 6_2_3 : Verify Configuration Packet", 5);
            QITestResult PcminTstrt = new QITestResult("TD 6_2_3 : Verify Tstart = 15ms", 6);

            //voltage rectified test results info
            QITestResult Vrec_1 = new QITestResult("TD 6_2_3 : Measure rectified voltage V1", 7);
            QITestResult Vrec_2 = new QITestResult("TD 6_2_3 : Measure rectified voltage V2", 8);
            QITestResult Vrec_3 = new QITestResult("TD 6_2_3 : Measure rectified voltage V3", 9);
            QITestResult Vrec_min = new QITestResult("TD 6_2_3 : Measure rectified voltage Vmin", 10);
            QITestResult Vrec_max = new QITestResult("TD 6_2_3 : Measure rectified voltage Vmax", 11);

            QITestResult CE = new QITestResult("TD 6_2_3 : Verify CE -60 packet", 12);

            //Get the Power Transfer phase that holds Control Error -60
            var phase = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(QipktData.QIPhaseControl,
                Phase_Type.Power_transfer_Phase, MsgType.Control_Error, -60, MsgDecodedEnum.ControlError, false);
            if (phase != null)
            {
                // Grades the phase's messages against a rectified voltage of 7.0 and writes the
                // verdict into digitalmesgrslt.
                m_ObjComm.objhelper.validateVR(digitalmesgrslt, phase.qIMsgs, 7.0, 2);

                // If the 7 V check does not pass, only that subtest is added (the else branch near
                // the end) and the packet and voltage checks are skipped.
                if (digitalmesgrslt.TestResult == TestResult.PASS)
                {
                    testobj.AddTest(digitalmesgrslt, true);

                    // The SPT phase that comes before the found Power Transfer Phase is located by
                    // its index and is where the signal strength packet is expected.
                    var prevphase = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.SPT, phase.index);
                    var signalstrength = m_ObjComm.objhelper.GetExpectedPacketfromPhase(prevphase, MsgType.SIG_STR, 1);
                    if (signalstrength != null)
                    {
                        signalstrengthpktref.UpdateTestResult(TestResult.PASS);
                        // Links the subtest to the packet's global index and its start and stop
                        // times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(signalstrengthpktref, signalstrength.GlobalPktIndex, signalstrength.dStartTime, signalstrength.dStopTime);
                    }
                    else
                    {
                        signalstrengthpktref.UpdateTestResult(TestResult.INCOMPLETE);
                        signalstrengthpktref.UpdateTestDesc($"Tester Could not sent Signal Strength message, verify setup and re-run.", -1);
                    }

                    testobj.AddTest(signalstrengthpktref, true);

                    // Looks for the identification/configuration phase that follows the SPT
                    // phase's index.
                    var ptphases = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.IDCFG, prevphase.index, 0, MsgType.NONE);
                    var validationpkts = new List<MsgType> { MsgType.Identification, MsgType.PC, MsgType.Configuration };

                    // Checks that the phase holds the listed Identification, PC and Configuration
                    // packets and grades the Tstart timing against 15.0 into PcminTstrt.
                    if (m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(PcminTstrt, ptphases, validationpkts, 15.0, false, 0.25))
                    {
                        //Identification Packet Validation.
                        var idpkt = m_ObjComm.objhelper.GetExpectedPacketfromPhase(ptphases, MsgType.Identification, 1);
                        var cfgpkt = m_ObjComm.objhelper.GetExpectedPacketfromPhase(ptphases, MsgType.Configuration, 1);
                        var pchofdpkt = m_ObjComm.objhelper.GetExpectedPacketfromPhase(ptphases, MsgType.PC, 1);

                        // Each Verify call writes its verdict into the result object passed to it;
                        // the results are added to testobj afterwards.
                        m_ObjComm.objhelper.VerifyIdentificationPacket(IdntfctnCfgPktref, idpkt, 0, -1, -1, 0);
                        //Configuration Packet Validation.
                        m_ObjComm.objhelper.VerifyConfigurationPacket(Cfgpktref, cfgpkt, 1);
                        //Validate Power control hold off Packet
                        m_ObjComm.objhelper.VerifyPowerControlHoldOffPacket(PCHOffpktref, pchofdpkt, 50);

                        testobj.AddTest(IdntfctnCfgPktref, true);
                        testobj.AddTest(PCHOffpktref, true);
                        testobj.AddTest(Cfgpktref, true);
                    }
                    // Tstart is reported even when the phase validation fails. The Identification,
                    // hold off and Configuration entries appear only when it passes.
                    testobj.AddTest(PcminTstrt, true);

                    //Capture CE  -60 packet
                    QIMsg NextQMsg = null;
                    QIMsg Ceqimsgval = null;

                    // Scans the Power Transfer Phase for the first CE -60 packet that has a CE 0
                    // packet before it and a CE 0 packet after it.
                    for (int i = 0; i < phase.qIMsgs.Count; i++)
                    {
                        if (phase.qIMsgs[i].msgType == MsgType.Control_Error)
                        {
                            var val = m_ObjComm.objhelper.GetQIdecodedElement(phase.qIMsgs[i].iMsgElements, MsgDecodedEnum.ControlError);

                            if (val != null && val.ParamValue == -60)
                            {
                                // Finds the previous Control Error packet before this message
                                // index, which is needed for the CE 0 check below.
                                var prevqimsg = m_ObjComm.objhelper.GetPrevQImessage(phase.qIMsgs, false, MsgType.Control_Error, MsgCategory.Packet, 0, phase.qIMsgs[i].iMsgInd);

                                var nxtval = m_ObjComm.objhelper.GetImmediateQImsg(phase.qIMsgs, phase.qIMsgs[i], false, MsgDecodedEnum.AllControlErrors);

                                // A CE -60 that is followed directly by an ACK, NAK or ND is
                                // skipped and the scan continues.
                                if (nxtval != null && (nxtval.msgType == MsgType.ACK || nxtval.msgType == MsgType.NAK || nxtval.msgType == MsgType.ND))
                                    continue;
                                else
                                {
                                    // A CE -60 in the last position has no following message to
                                    // search from, so it can never be selected.
                                    if (i + 1 < phase.qIMsgs.Count)
                                    {
                                        // The search for the next Control Error packet starts at
                                        // message i+1, so the CE -60 itself is not found again.
                                        var nextcevalue = m_ObjComm.objhelper.GetNextQImessage(phase.qIMsgs, false, MsgType.Control_Error,
                                            MsgCategory.Packet, 0, phase.qIMsgs[i + 1].iMsgInd);

                                        if (nextcevalue != null && prevqimsg != null)
                                        {
                                            // Both neighbours must decode to a control error of 0;
                                            // the loop stops at the first match and keeps the CE
                                            // -60 message.
                                            if (m_ObjComm.objhelper.VerifyControlErrorExpectedValue(prevqimsg, 0)
                                                && m_ObjComm.objhelper.VerifyControlErrorExpectedValue(nextcevalue, 0))
                                            {
                                                NextQMsg = nextcevalue;
                                                Ceqimsgval = phase.qIMsgs[i];
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (Ceqimsgval != null)
                    {
                        //checking the rectified Voltage.
                        double _voltagedouble1 = 0, _voltagedouble2 = 0, _timedouble1 = 0, _timedouble2 = 0;

                        // V1 is the average sampled 0.044 after the CE -60 stop time, with a 0.002
                        // span; the reported times use seconds.
                        double mlv1opencondition = (double)FWAppObj.FWHost.RTDataManager.GetAverageValue(2, (Ceqimsgval.dStopTime + 0.044), 0.002);

                        // V2 is sampled the same way at +0.074 and is the reference for the V3,
                        // Vmin and Vmax limits.
                        double mlv1closecondition = (double)FWAppObj.FWHost.RTDataManager.GetAverageValue(2, (Ceqimsgval.dStopTime + 0.074), 0.002);

                        // V3 is sampled at +0.104.
                        double computepoweratvrec = (double)FWAppObj.FWHost.RTDataManager.GetAverageValue(2, (Ceqimsgval.dStopTime + 0.104), 0.002);

                        // This overload starts at +0.044 with a 0.032 span and returns two
                        // voltages with their times, which are reported below as Vmin and Vmax.
                        FWAppObj.FWHost.RTDataManager.GetAverageValue(2, (Ceqimsgval.dStopTime + 0.044), 0.032, out _voltagedouble1, out _voltagedouble2, out _timedouble1, out _timedouble2, 10);

                        // Every value is rounded to two decimals, away from zero, before any
                        // comparison, so limits and readings are compared at the precision shown
                        // in the descriptions.
                        mlv1opencondition = Math.Round(mlv1opencondition, 2, MidpointRounding.AwayFromZero);
                        mlv1closecondition = Math.Round(mlv1closecondition, 2, MidpointRounding.AwayFromZero);
                        computepoweratvrec = Math.Round(computepoweratvrec, 2, MidpointRounding.AwayFromZero);
                        //Tolerance of 2% around V2 for V3
                        double minlimit = Math.Round(mlv1closecondition - (mlv1closecondition * 0.02), 2, MidpointRounding.AwayFromZero);
                        double maxlimit = Math.Round(mlv1closecondition + (mlv1closecondition * 0.02), 2, MidpointRounding.AwayFromZero);

                        _voltagedouble1 = Math.Round(_voltagedouble1, 2, MidpointRounding.AwayFromZero);
                        _voltagedouble2 = Math.Round(_voltagedouble2, 2, MidpointRounding.AwayFromZero);

                        // Vmin may fall below V2 by a quarter of the V1−V2 drop, and Vmax may
                        // exceed V1 by 2%: for V1 = 7.00 and V2 = 6.00 the limits are 5.75 (Vmin)
                        // and 7.14 (Vmax).
                        double vrec_min_limit = Math.Round(mlv1closecondition - ((mlv1opencondition - mlv1closecondition) / 4), 2, MidpointRounding.AwayFromZero);
                        double vrec_max_limit = Math.Round(mlv1opencondition + (mlv1opencondition * 0.02), 2, MidpointRounding.AwayFromZero);

                        // CE passes as soon as a qualifying packet is found, and its description
                        // carries that packet's start time in milliseconds.
                        CE.UpdateTestResult(TestResult.PASS);
                        CE.UpdateTestDesc("TPR send ten CE/0 data packets, one CE/-60 data packet, and ten CE/0 data packets at " + StaticHelpers.FormatTime(Ceqimsgval.dStartTime, Units.MILLI), -1);

                        testobj.AddTest(CE, true);

                        //V1 should be 7.0V +/- 2%
                        if (mlv1opencondition < 6.86 || mlv1opencondition > 7.14)
                        {
                            Vrec_1.UpdateTestResult(TestResult.FAIL);
                        }                      
                        else
                        {
                            Vrec_1.UpdateTestResult(TestResult.PASS);
                        }

                        //V2 should be within 5.0V ~ 6.8V
                        if (mlv1closecondition < 5.0 || mlv1closecondition > 6.8)
                        {
                            Vrec_2.UpdateTestResult(TestResult.FAIL);
                        }
                        else
                        {
                            Vrec_2.UpdateTestResult(TestResult.PASS);
                        }

                        if (computepoweratvrec < minlimit || computepoweratvrec > maxlimit)
                        {
                            Vrec_3.UpdateTestResult(TestResult.FAIL);
                        }
                        else
                        {
                            Vrec_3.UpdateTestResult(TestResult.PASS);
                        }

                        // Vmin must sit between the derived lower limit and V2; a reading above V2
                        // also fails.
                        if (_voltagedouble1 < vrec_min_limit || _voltagedouble1 > mlv1closecondition)
                        {
                            Vrec_min.UpdateTestResult(TestResult.FAIL);
                        }
                        else
                        {
                            Vrec_min.UpdateTestResult(TestResult.PASS);
                        }

                        // Vmax must sit between V2 and 1.02×V1, so a reading below V2 fails.
                        if (_voltagedouble2 < mlv1closecondition || _voltagedouble2 > vrec_max_limit)
                        {
                            Vrec_max.UpdateTestResult(TestResult.FAIL);
                        }
                        else
                        {
                            Vrec_max.UpdateTestResult(TestResult.PASS);
                        }

                        // Measurements go to the list on the shared comm object, with the time and
                        // value written as default ToString text rather than the formatted text
                        // used in the descriptions.
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V1",
                            (Ceqimsgval.dStopTime + 0.044).ToString(), mlv1opencondition.ToString(), Measurement_Unit.Volt, "None"));

                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V2",
                         (Ceqimsgval.dStopTime + 0.074).ToString(), mlv1closecondition.ToString(), Measurement_Unit.Volt, "None"));

                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V3",
                           (Ceqimsgval.dStopTime + 0.104).ToString(), computepoweratvrec.ToString(), Measurement_Unit.Volt, "None"));

                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage Vmin",
                        (_timedouble1).ToString(), _voltagedouble1.ToString(), Measurement_Unit.Volt, "None"));
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage Vmax",
                        (_timedouble2).ToString(), _voltagedouble2.ToString(), Measurement_Unit.Volt, "None"));

                        // The "##.####" format shows up to four decimals and has no leading zero,
                        // so a time of 0.5 s prints as ".5".
                        Vrec_1.UpdateTestDesc($"Measured Rectified Voltage V1 is {mlv1opencondition}V at {(Ceqimsgval.dStopTime + 0.044).ToString("##.####")}S , Limits: [6.86V ~ 7.14V]", -1);
                        Vrec_2.UpdateTestDesc($"Measured Rectified Voltage V2 is {mlv1closecondition}V at {(Ceqimsgval.dStopTime + 0.074).ToString("##.####")}S , Limits: [5.0V ~ 6.8V]", -1);
                        Vrec_3.UpdateTestDesc($"Measured Rectified Voltage V3 is {computepoweratvrec}V at {(Ceqimsgval.dStopTime + 0.104).ToString("##.####")}S , Limits: [{minlimit}V ~ {maxlimit}V]", -1);
                        Vrec_min.UpdateTestDesc($"Measured Rectified Voltage Vmin is {_voltagedouble1}V at {_timedouble1.ToString("##.####")}S , Limits: [{vrec_min_limit}V ~ {mlv1closecondition}V]", -1);
                        Vrec_max.UpdateTestDesc($"Measured Rectified Voltage Vmax is {_voltagedouble2}V at {_timedouble2.ToString("##.####")}S , Limits: [{mlv1closecondition}V ~ {vrec_max_limit}V]", -1);

                        // Each voltage subtest points at the CE -60 packet index, with start and
                        // stop both set to the sample instant.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Vrec_1, Ceqimsgval.GlobalPktIndex, (Ceqimsgval.dStopTime + 0.044), (Ceqimsgval.dStopTime + 0.044));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Vrec_2, Ceqimsgval.GlobalPktIndex, (Ceqimsgval.dStopTime + 0.074), (Ceqimsgval.dStopTime + 0.074));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Vrec_3, Ceqimsgval.GlobalPktIndex, (Ceqimsgval.dStopTime + 0.104), (Ceqimsgval.dStopTime + 0.104));

                        ModuleHelperTPR.Map_TestResult_Index_Timing(Vrec_min, Ceqimsgval.GlobalPktIndex, _timedouble1, _timedouble1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Vrec_max, Ceqimsgval.GlobalPktIndex, _timedouble2, _timedouble2);

                        // The five voltage subtests are added only in this branch and always after
                        // CE.
                        testobj.AddTest(Vrec_1, true);
                        testobj.AddTest(Vrec_2, true);
                        testobj.AddTest(Vrec_3, true);
                        testobj.AddTest(Vrec_min, true);
                        testobj.AddTest(Vrec_max, true);
                    }
                    else
                    {
                        // If no CE -60 packet meets the neighbour rules, CE is INCOMPLETE and no
                        // voltage subtests are added.
                        CE.UpdateTestResult(TestResult.INCOMPLETE);
                        CE.UpdateTestDesc($"Tester unable to send Control Error Message with Control Error value -60.", -1);
                        testobj.AddTest(CE, true);
                    }
                }
                else
                    testobj.AddTest(digitalmesgrslt, true);
            }
            else
            {
                // With no Power Transfer Phase containing CE -60, only the CE subtest is reported,
                // and the 7 V check is never run.
                CE.UpdateTestResult(TestResult.INCOMPLETE);
                CE.UpdateTestDesc($"Tester could not sent CE -60 packet,Verify setup and re-run again.", -1);
                testobj.AddTest(CE, true);
            }
            return result;

        }

        /// <summary>
        /// Status QiMessages to be validate for all Phases.
        /// It validates the Tester and TPR Messages to be continued to next phases. 
        /// If Expected messages are captured, It moves to next phase.
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elemnts = new List<StatusMessageElement>();
            // The criterion is met by any Control Error value (AllControlErrors) in the Power
            // Transfer Phase, not just -60, so the wait can end before a CE -60 is captured.
            StatusMessageElement ext1 = new StatusMessageElement(MsgType.Control_Error, false, (int)Phase_Type.Power_transfer_Phase,
                  MsgDecodedEnum.AllControlErrors, null);

            // These texts are the status lines shown while waiting; the second one asks the user
            // to adjust the coil.
            ext1.strReceivedExpData = "Tester entered Power Transfer Phase";
            ext1.strNotreceivedExpData = "Tester yet to enter Power Transfer Phase, please adjust the coil !";

            elemnts.Add(ext1);

            return new StatusMessage(elemnts, 4);
        }

    }
}
