/*
 * Runs the guaranteed-power check at a 12 V target with a 215 mA load, grading it from captured
 * packets. ExecuteTestcase opens the tester service. For a selected test it starts the MPP phase
 * on the TxKbAc coil with start variant argument 3, applies start and place actions, waits, and
 * stores one QIvalidationhelper; it then stops the service. ValidateTest uses the first stored
 * helper. ValidateSubtest checks the phase, the 12000 mV request, the ramp end, XCE, averaged
 * Vrect, the load message and the computed power, adding each step it reaches to the test result.
 */
using QiDataResultsModel;

using AppFrameWork;

using TelroTraTPR;


using System;


using System.Collections.Generic;


namespace QiDataModelTPR.MPPTestCases.Power_Delivery_Requirements
{
    /// <summary>
    /// State shared between the two iTestCase calls lives in these properties: details,
    /// communication object and captured helpers.
    /// </summary>
    public class TD_1_8_1_MPP_PTX_POW_GUARANTEED_POWER_P4 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }


        /// <summary>
        /// An empty helper list from the start keeps ValidateTest's Count check valid when nothing
        /// was captured.
        /// </summary>
        public TD_1_8_1_MPP_PTX_POW_GUARANTEED_POWER_P4()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Executes the test case.
        /// </summary>
        /// <returns>Returns true if successfully completed the test else returns false</returns>
        public bool ExecuteTestcase()
        {
            bool status = false;
            // testCase must already be set, since its TestId is read here and its TestResultObject
            // just below.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // Skipping an unselected test leaves no helper, and validation then reports
            // ManualRequired.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Used for start, placement and tagging the helper. The start action is given
                // TxBrivatraResonant instead.
                CoilType txCoilCombination = CoilType.TxKbAc;

                //Start Test
                ObjComm.startTestCase_MPP(1, txCoilCombination, MPP_TestCase_Phase.TESTCASE_REL_1_28_1_1,true, true, null, 3);

                //Apply User Interactions via GUI
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.TxBrivatraResonant, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Place, txCoilCombination, true, true);
                // After this wait the gathered messages are taken by Getupdatedmsgs and stored as
                // the single helper, tagged KbAc_BPP with the coil.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.KbAc_BPP, txCoilCombination));
            }
            // Runs regardless of selection, pairing with Start_Service above.
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }

        /// <summary>
        /// Validates the test.
        /// </summary>
        /// <returns>Returns true if successfully completed the test else returns false</returns>
        public bool ValidateTest()
        {
            bool status = false;

            // Index 0 is the only helper read. Afterwards the result object's current TestResult
            // is re-applied through UpdateTestResult.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.ManualRequired);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return status;
        }

        /// <summary>
        /// Validates the subtest.
        /// </summary>
        /// <param name="testobj"> An object of type <see cref="QITestResult"/>.</param>
        /// <param name="QiPktData">An object of type <see cref="QIvalidationhelper"/> containing the information related to captured messages.</param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // The five step results are prepared up front and added only on the branch that
            // reaches them. A complete pass adds steps 3, 2, 4 and 5.
            bool status = false;
            QITestResult TestStep1 = new QITestResult("TD_1_8_1: Verify PTPhase", 1);
            QITestResult TestStep2 = new QITestResult("TD_1_8_1: Verify Rectified voltage Vrect_target", 2);
            QITestResult TestStep3 = new QITestResult("TD_1_8_1: Verify XCE value <=3", 3);
            QITestResult TestStep4 = new QITestResult("TD_1_8_1: Verify Rectifier power", 4);
            QITestResult TestStep5 = new QITestResult("TD_1_8_1: Verify External load power Prect", 5);
            try
            {
                // A null phase means no MPP test phase with power transmitter messages was found.
                QIPhaseControl phasectrl = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PHASE_QI_TESTCASE_MPP_TEST, 0, 0, MsgType.HDR_POWER_TRANSMITTER_ID, 0);
                if (phasectrl != null)
                {
                    // 10.2.4.3 Validate that the Vrect voltage is regulated to 12V for 1 Watt	
                    //Find a ASK PP frame with CE
                    AssersionMsg VexpectedMsg = QiPktData.FWassersionMsgs.Find(x => x.msgType == (MsgType)BRIVATRAQiProtocolMsg.MsgTypes.HDR_LOAD_STEP_REQ && x.voltRegulationVal_mV == 12000);
                    // Only a load step request with exactly 12000 mV matches. Find takes the first
                    // such request.
                    if (VexpectedMsg != null)
                    {
                        AssersionMsg msgLoadRampEnd = QiPktData.FWassersionMsgs.Find(x => x.msgType == (MsgType)BRIVATRAQiProtocolMsg.MsgTypes.FWAPP_LOAD_RAMP_COMPLETE);
                        // The index of the ramp-complete message limits the XCE search to power
                        // transmitter packets that come after it.
                        if (msgLoadRampEnd != null)
                        {
                            // 10.2.4.4 Validate that the TBD has been extended	
                            List<QIMsg> lstQIMsg = phasectrl.qIMsgs.FindAll(x => x.msgType == MsgType.HDR_POWER_TRANSMITTER_ID && x.iMsgInd > msgLoadRampEnd.iMsgInd);
                            int MsgInd = ObjComm.obj_MPPhelper.IsconsecutiveXCE(TestStep3, out _, out _, lstQIMsg, 3, 5);

                            // Any index of 0 or more counts as found. If not found, step 3 is
                            // added as IsconsecutiveXCE left it.
                            if (MsgInd > -1)
                            {
                                TestStep3.UpdateTestResult(TestResult.PASS);
                                testobj.AddTest(TestStep3);
                                //find first instance of XCE <= 3
                                QIMsg qiMsg = lstQIMsg.Find(x => x.iMsgInd == MsgInd);
                                // Stays 0 when no packet has the returned index, which is under
                                // 11.7. That routes the null packet to the FAIL branch, so the
                                // PASS branch always has one.
                                double dblVRectAvg = 0;
                                // The average is taken with the packet's dStopTime and a 0.01
                                // span, matching the dStopTime to dStopTime + 0.01 range mapped
                                // below.
                                if (qiMsg != null)
                                    dblVRectAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qiMsg.dStopTime, 0.01);
                                //11.7 to 12.3
                                if (dblVRectAvg >= 11.7)
                                {
                                    // Only the 11.7 V lower bound is tested. The packet start time
                                    // is reported in milliseconds.
                                    TestStep2.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestStep2, qiMsg.GlobalPktIndex, qiMsg.dStopTime, qiMsg.dStopTime + 0.01, "Vrect_TPR Voltage greater than 11.7V measured at " + StaticHelpers.FormatTime(qiMsg.dStartTime, Units.Timemsec));
                                    testobj.AddTest(TestStep2);
                                    
                                    // Requires a load message of exactly 215 mA. If none exists,
                                    // step 5 is never recorded.
                                    AssersionMsg exactload = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 215);
                                    if (exactload != null)
                                    {
                                        TestStep4.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestStep4, exactload, "External load current " + exactload.MsgDesc + " was applied at " + StaticHelpers.FormatTime(exactload.dStartTime, Units.Timesec));
                                        testobj.AddTest(TestStep4);
                                        // Watts from volts times milliamps over 1000. For example,
                                        // 12.0 × 215 / 1000 = 2.58 W.
                                        double iLoad = dblVRectAvg * 215 / 1000;

                                        // At the 11.7 V floor, 11.7 × 0.215 = 2.5155 W, which is
                                        // already at or above 2.45.
                                        if (iLoad >= 2.45)
                                            TestStep5.UpdateTestResult(TestResult.PASS);
                                        else
                                            TestStep5.UpdateTestResult(TestResult.FAIL);

                                        TestStep5.UpdateTestDesc("Measured external load power is " + StaticHelpers.FormatPower(iLoad));
                                        testobj.AddTest(TestStep5);
                                    }
                                    else
                                    {
                                        // A missing load message asks for a rerun via
                                        // ManualRequired rather than failing.
                                        TestStep4.UpdateTestResult(TestResult.ManualRequired);
                                        TestStep4.UpdateTestDesc("External Load current 208mA was not found Verify capture and rerun");
                                        testobj.AddTest(TestStep4);

                                    }

                                }
                                else
                                {
                                    TestStep2.UpdateTestResult(TestResult.FAIL);
                                    // Only a located packet can be mapped to a time range.
                                    // Otherwise a plain description is set.
                                    if(qiMsg == null)
                                        TestStep2.UpdateTestDesc("Vrect_TPR Voltage is less than 11.7V measured value");
                                    else
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestStep2, qiMsg.GlobalPktIndex, qiMsg.dStopTime, qiMsg.dStopTime + 0.01, "Vrect_TPR Voltage is less than 11.7V measured value is  " + StaticHelpers.FormatVolt(dblVRectAvg));
                                    testobj.AddTest(TestStep2);
                                }
                                
                            }
                            else
                                testobj.AddTest(TestStep3);

                        }
                        else
                        {
                            // Without the ramp-complete message, the packet filter and later
                            // checks cannot run.
                            TestStep2.UpdateTestResult(TestResult.ManualRequired);
                            TestStep2.UpdateTestDesc("Load ramp was not completed, Verify setup and rerun");
                            testobj.AddTest(TestStep2);
                        }
                    }
                    else
                    {
                        // Missing the 12000 mV request stops validation at step 2.
                        TestStep2.UpdateTestResult(TestResult.ManualRequired);
                        TestStep2.UpdateTestDesc("Rectified voltage is not regulated to 12V, Verify setup and rerun");
                        testobj.AddTest(TestStep2);
                    }
                }
                else
                {
                    // Unlike the other steps' missing-input paths, a missing phase here marks step
                    // 1 FAIL instead of ManualRequired.
                    TestStep1.UpdateTestResult(TestResult.FAIL);
                    TestStep1.UpdateTestDesc("Expected Power transfer flow was not found, Verify setup and rerun");
                    testobj.AddTest(TestStep1);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id. Steps added before the throw remain in
                // testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return status;
        }
    }

}
