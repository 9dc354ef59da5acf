/*
 * Runs a connected-load test and then grades the capture. ExecuteTestcase brackets the run with
 * Start_Service and Stop_Service; for a selected test it prompts the operator, prepares coil
 * BSUT_Coil1_DML with fixed slow CE increments, starts the case, waits for status-checked messages
 * and stores the capture as a QIvalidationhelper. ValidateTest hands the first stored helper to
 * ValidateSubTest. ValidateSubTest checks the power transfer phase, the reported potential load
 * power, the load step, the CE packet count and the voltage during the final ramp, and adds each
 * result to the parent QITestResult.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    class TEST_PTX_PDX_EPP_MAX_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Matched against the integer value of each assertion message's type in ValidateSubTest to
        /// find the assertion that opens the final voltage-monitoring window.
        /// </summary>
        private const int AssertionControlErrorType = 4094;

        public override void PreExecutionCheck()
        {


        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Always returns false; the outcome is carried by the stored helper, or by its absence,
        /// for ValidateTest to judge.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool flag = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            {
                // When the test is not selected, no helper is added here, so ValidateTest reports
                // FAIL with the capture message.
                if (testCase.TestResultObject.m_IsSelected)
                {                   
                    // Shown before any tester setup, so the operator can adjust the supply before
                    // power is applied.
                    FWAppObj.FWHost.ShowMessage("If PT has External Power Supply, ensure to apply 2* times of Potential Power or more rated external power.", null, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    CoilType coil = CoilType.BSUT_Coil1_DML;
                    // Previous test state is cleared before the coil is selected and slow CE
                    // increments are enabled, so the run starts from a known tester configuration.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.BSUT_Coil1_DML);
                    ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(true, true);
                    ObjComm.StartTestCase_V_1_3(25, coil, SectionID.Unspecified);
                    ObjComm.Pol_UserInteractions(TestAction.statusCheck);
                    ObjComm.Pol_UserInteractions(TestAction.TestCase, coil);
                    // Blocks until valid messages arrive or the 10-minute delay passes, using the
                    // status elements from AddStatusMsgs to guide the operator while waiting.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // The capture is stored only after the wait returns, so ValidateSubTest sees
                    // the full message and assertion lists.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ST_None, coil));
                }
                // Runs whether or not the test was selected, so fixed slow increments are disabled
                // before the service stops.
                ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(false, false);
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            return flag;
        }
        public override bool ValidateTest()
        {
            bool flag = false;
            // Only the first helper is validated; if none was stored, the test fails without
            // running any sub-test.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that qITest holds once ValidateSubTest has added its
                // sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return flag;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool flag = false;
            try
            {
                // Five sub-results numbered 1 to 5 are built up front; each is added to qITest
                // only on the branch that reaches it.
                QITestResult pow_trans_str_tst_res = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power transfer Phase", 1);
                QITestResult pow_trans_step_tor_tst_res = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Step to Target Load Power", 2);
                QITestResult pow_trans_cep_tst_res = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CE packets", 3);
                QITestResult pow_trans_Vload_Monitor_tim_4_tst_res = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Monitor Load Voltage", 4);
                QITestResult get_load_from_self_decl = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Potential Load Power from Ptx to Self-Declaration Form" ,5);
                // Target load resistance comes from the advertised potential power; for example, a
                // PotentialPowerValue of 15 gives 144.00 / 15 = 9.6, displayed as "9.6" ohms.
                double Rloaded = 144.00 / QIHelper.PotentialPowerValue;
                // A null phase means the power transfer phase was not found, which fails sub-test
                // 1 and skips every later check.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIphaseWithLoad(qIvalidationhelper, Phase_Type.Power_transfer_Phase, 0, 70, Rloaded);
                if (qIPhase != null)
                {
                    pow_trans_str_tst_res.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(pow_trans_str_tst_res, true);
                    QIMsg srqmsg = ObjComm.objhelper.GetExpectedQIMessage(qIvalidationhelper.qIMsgs, MsgType.Specific, MsgDecodedEnum.Potential_Load_Power);
                    if (srqmsg != null)
                    {
                        QIMsgElement potentialloaddecoded = ObjComm.objhelper.GetQIdecodedElement(srqmsg.iMsgElements, MsgDecodedEnum.Potential_Load_Power);
                        // Exact double equality: a decoded "15" converts to 15.0 and passes
                        // against 15, while 14.9 fails.
                        if (Convert.ToDouble(potentialloaddecoded.DecodedVal) == QIHelper.PotentialPowerValue)
                        {
                            get_load_from_self_decl.UpdateTestResult(TestResult.PASS);
                            get_load_from_self_decl.UpdateTestDesc(string.Format("The potential Load power retrieved from PT is [{0}W] equal to the advertised Potential Load Power level [{1}W]", potentialloaddecoded.DecodedVal, QIHelper.PotentialPowerValue));
                        }
                        else
                        {
                            get_load_from_self_decl.UpdateTestResult(TestResult.FAIL);
                            get_load_from_self_decl.UpdateTestDesc(string.Format("The potential Load power retrieved from PT is [{0}W] not equal to the advertised Potential Load Power level [{1}W]", potentialloaddecoded.DecodedVal, QIHelper.PotentialPowerValue));
                        }
                    }
                    else
                    {
                        get_load_from_self_decl.UpdateTestResult(TestResult.FAIL);
                        get_load_from_self_decl.UpdateTestDesc("Tester unable to send SRQ/gp packet.");
                    }
                    qITest.AddTest(get_load_from_self_decl, true);

                    // Only assertions starting after the first power-transfer message count;
                    // First() throws on an empty list, and the catch block logs that exception.
                    List<AssersionMsg> LAstepMsgs = qIvalidationhelper.FWassersionMsgs.FindAll(x => x.dStartTime > qIPhase.qIMsgs.First().dStartTime);
                    // A null result means no load switch to Rloaded was found, so the CE and
                    // voltage sub-tests are never added.
                    AssersionMsg loadmessage = ObjComm.objhelper.GetloadMessage(LAstepMsgs, Rloaded, EloadMode.PowerTransfer);
                    if (loadmessage != null)
                    {
                        double Vload = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, loadmessage.dStartTime, 1e-3);
                        double Vr = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, loadmessage.dStartTime, 1e-3);
                        pow_trans_step_tor_tst_res.UpdateTestResult(TestResult.PASS);
                        pow_trans_step_tor_tst_res.UpdateTestDesc("TPR_MP1B Switched its load to "+Rloaded.ToString("0.##")+"ohms at " +StaticHelpers.FormatTime(loadmessage.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(pow_trans_step_tor_tst_res, loadmessage.GlobalPktIndex, loadmessage.dStartTime, loadmessage.dStopTime);
                        qITest.AddTest(pow_trans_step_tor_tst_res, true);
                        // Looks for 40 CE packets whose values are -1, 0 or 1, starting from the
                        // first message of the phase.
                        List<QIMsg> pow_trans_cep = ObjComm.objhelper.GetCEMsgswithExpectedValues(qIPhase.qIMsgs, qIPhase.qIMsgs.First().iMsgInd, new List<int>() { -1, 0, 1 },40);
                        if (pow_trans_cep.Count >= 40)
                        {

                            pow_trans_cep_tst_res.UpdateTestResult(TestResult.PASS);
                            pow_trans_cep_tst_res.UpdateTestDesc("Tester sent 40 CE packets containing -1,0,1");
                            // Timing spans from the first to the last matched CE packet.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(pow_trans_cep_tst_res, pow_trans_cep.First().GlobalPktIndex, pow_trans_cep.First().dStartTime, pow_trans_cep.Last().dStopTime);

                        }
                        else
                        {
                            pow_trans_cep_tst_res.UpdateTestResult(TestResult.FAIL);
                            pow_trans_cep_tst_res.UpdateTestDesc("Tester unable to send atleast 40 CE packets containing -1,0,1");
                        }
                        qITest.AddTest(pow_trans_cep_tst_res, true);
                        double Vr_tloop = 0;
                        // Takes the first assertion of the marker type strictly between the first
                        // and last phase message start times; without one, sub-test 4 fails.
                        AssersionMsg CeInRange = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == AssertionControlErrorType && x.dStartTime < qIPhase.qIMsgs.Last().dStartTime && x.dStartTime > qIPhase.qIMsgs.First().dStartTime);
                        if (CeInRange != null)
                        {
                            // Fails if less than 117.6 time units separate the marker from the end
                            // of the last phase message; for example, a marker at 100.0 and a last
                            // stop at 200.0 give 100.0, below the limit.
                            if (qIPhase.qIMsgs.Last().dStopTime - CeInRange.dStartTime < 117.6)
                            {
                                pow_trans_Vload_Monitor_tim_4_tst_res.UpdateTestResult(TestResult.FAIL);
                                pow_trans_Vload_Monitor_tim_4_tst_res.UpdateTestDesc("BSUT detached while regulating voltage in final step");
                            }
                            // Every control-error packet after the marker is checked in order of
                            // the list.
                            List<QIMsg> CEsinramp = qIPhase.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error && x.dStartTime > CeInRange.dStartTime);
                            foreach (QIMsg item in CEsinramp)
                            {
                                // Samples channel 2 at 0.1 after each CE packet ends; Vr_tloop
                                // keeps the last sample taken.
                                Vr_tloop = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, item.dStopTime + 0.1, 0.01);
                                // The first sample above 13.7 sets Warning, records that
                                // measurement and ends the loop, so later packets are not checked.
                                if (Vr_tloop > 13.7)
                                {
                                    pow_trans_Vload_Monitor_tim_4_tst_res.UpdateTestDesc("BSUT exceeded 13.7V measured Vr is " + Vr_tloop.ToString("0.0000") + "V at " + StaticHelpers.FormatTime(item.dStopTime + 0.1));
                                    pow_trans_Vload_Monitor_tim_4_tst_res.UpdateTestResult(TestResult.Warning);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(pow_trans_Vload_Monitor_tim_4_tst_res, item.GlobalPktIndex, item.dStartTime, item.dStopTime);
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Vr,item?.dStopTime.ToString(), Vr_tloop, Measurement_Unit.Volt, Measurement_Unit_Prefix.None));
                                    break;
                                }

                            }
                            // With no warning, the last sampled value is recorded at 0.1 after the
                            // last CE packet's stop time; if no CE packets followed the marker,
                            // Last() throws and the catch block logs it.
                            if (pow_trans_Vload_Monitor_tim_4_tst_res.TestResult!=TestResult.Warning)
                            {
                                pow_trans_Vload_Monitor_tim_4_tst_res.UpdateTestResult(TestResult.PASS);
                                pow_trans_Vload_Monitor_tim_4_tst_res.UpdateTestDesc("BSUT does not exceeded 13.7V in Step6.");
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Vr, (CEsinramp?.Last()?.dStopTime + 0.1).ToString(), Vr_tloop, Measurement_Unit.Volt, Measurement_Unit_Prefix.None));
                            }
                        }
                        else
                        {
                            pow_trans_Vload_Monitor_tim_4_tst_res.UpdateTestResult(TestResult.FAIL);
                            pow_trans_Vload_Monitor_tim_4_tst_res.UpdateTestDesc("TPR unable to send CE's with (0 ~ 3) for attempting Ul");
                        }

                        // Sub-test 4 is added whether the marker was found or not.
                        qITest.AddTest(pow_trans_Vload_Monitor_tim_4_tst_res, true);
                    }
                    else
                    {
                        pow_trans_step_tor_tst_res.UpdateTestResult(TestResult.FAIL);
                        pow_trans_step_tor_tst_res.UpdateTestDesc("TPR_MP1B unable to switch its load to "+ Rloaded.ToString("0.##")+ "ohms.verify setup and re-run.");
                        qITest.AddTest(pow_trans_step_tor_tst_res, true);
                    }
                }
                else
                {
                    pow_trans_str_tst_res.UpdateTestResult(TestResult.FAIL);
                    pow_trans_str_tst_res.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with minimum CE packets and unable to switch to Target load power.");
                    qITest.AddTest(pow_trans_str_tst_res, true);
                }

            }
            catch (Exception ex)
            {
                // Logs the exception; sub-results added to qITest before the exception stay in
                // place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "  --> ValidateTest()" + ex);
            }
            return flag;
        }
        /// <summary>
        /// Builds a status message that watches Control_Error packets for the SSKStatus element;
        /// its two texts tell the operator whether communication with the BSUT has started.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _StatusMessageElement = new List<StatusMessageElement>();
            _StatusMessageElement.Add(new StatusMessageElement(MsgType.Control_Error,false,1, MsgDecodedEnum.SSKStatus) { 

            strReceivedExpData = "Tester established Communication with BSUT, Monitor Load voltage.",
            strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            });
            return new StatusMessage(_StatusMessageElement, 1);
        }
    }
}
