/*
 * Runs the guaranteed-power check with a 14 V rectifier target and grades it from the captured
 * packet log. ExecuteTestcase opens the tester service. Only when the test is selected does it
 * start the MPP test phase on the TxKbAc coil, apply the start and place actions, wait for
 * messages and store one QIvalidationhelper built from them; the service is stopped in either
 * case. ValidateTest must run afterwards. It hands the first stored helper to ValidateSubtest,
 * which checks the power transfer phase, the 14000 mV load step request, the load ramp end, XCE,
 * averaged Vrect, the 1091 mA load and the computed power, in that order, recording step results
 * until the first missing piece.
 */
using QiDataResultsModel;

using AppFrameWork;

using TelroTraTPR;


using System;


using System.Collections.Generic;


namespace QiDataModelTPR.MPPTestCases.Power_Delivery_Requirements
{
    /// <summary>
    /// The three public properties carry the state shared by ExecuteTestcase and ValidateTest: the
    /// test details, the tester communication object and the captured helper list.
    /// </summary>
    public class TD_1_8_1_MPP_PTX_POW_GUARANTEED_POWER_P1 : iTestCase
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
        /// Takes the communication object from GetTesterCommCfgObject and starts with an empty
        /// helper list, so ValidateTest can read Count even when ExecuteTestcase added nothing.
        /// </summary>
        public TD_1_8_1_MPP_PTX_POW_GUARANTEED_POWER_P1()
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
            // testCase must be assigned before this call, because TestId and TestResultObject are
            // read from it here and in the validation methods.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // When the test is not selected nothing is captured, the helper list stays empty, and
            // ValidateTest later reports ManualRequired.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // This coil value is used for the MPP start, the place action and the tag on the
                // stored helper. The start action uses TxBrivatraResonant instead.
                CoilType txCoilCombination = CoilType.TxKbAc;

                //Start Test
                ObjComm.startTestCase_MPP(1, txCoilCombination, MPP_TestCase_Phase.TESTCASE_REL_1_28_1_1);

                //Apply User Interactions via GUI
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.TxBrivatraResonant, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Place, txCoilCombination, true, true);
                // The messages read by Getupdatedmsgs after this wait are wrapped with the
                // KbAc_BPP subtest and the coil, then appended as the single helper that
                // ValidateTest reads at index 0.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                //Get updated packet readings
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.KbAc_BPP, txCoilCombination));
            }
            // This sits outside the selection check, so the service started above is stopped
            // whether or not a capture ran.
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

            // Only the first helper is validated. After the sub-steps are added, the result
            // object's own TestResult is passed back through UpdateTestResult.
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
            // All five step results are created up front, but each is added to testobj only on the
            // path that reaches it. The full path adds steps 3, 2, 4 and 5 in that order, and step
            // 1 appears only when the phase is missing.
            bool status = false;
            QITestResult TestStep1 = new QITestResult("TD_1_8_1 : Verify PTPhase", 1);
            QITestResult TestStep2 = new QITestResult("TD_1_8_1 : Verify Rectified voltage Vrect_target", 2);
            QITestResult TestStep3 = new QITestResult("TD_1_8_1 : Verify XCE value <=3", 3);
            QITestResult TestStep4 = new QITestResult("TD_1_8_1 : Verify Rectifier power", 4);
            QITestResult TestStep5 = new QITestResult("TD_1_8_1 : Verify External load power Prect", 5);
            try
            {
                // A null phase control means no MPP test phase with power transmitter messages was
                // found. That ends validation with step 1 marked ManualRequired.
                QIPhaseControl phasectrl = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PHASE_QI_TESTCASE_MPP_TEST, 0, 0, MsgType.HDR_POWER_TRANSMITTER_ID, 0);
                if (phasectrl != null)
                {
                   // 10.2.4.5 Validate that the Vrect voltage is regulated to 14V
                   //Find a ASK PP frame with CE
                    AssersionMsg VexpectedMsg = QiPktData.FWassersionMsgs.Find(x => x.msgType == (MsgType)BRIVATRAQiProtocolMsg.MsgTypes.HDR_LOAD_STEP_REQ && x.voltRegulationVal_mV == 14000);
                    if (VexpectedMsg != null)
                    {
                        AssersionMsg msgLoadRampEnd = QiPktData.FWassersionMsgs.Find(x => x.msgType == (MsgType)BRIVATRAQiProtocolMsg.MsgTypes.FWAPP_LOAD_RAMP_COMPLETE);
                        // Once the ramp-complete message exists, only power transmitter packets
                        // whose iMsgInd is greater than that message's index are kept. This
                        // restricts the XCE search to packets after the ramp.
                        if (msgLoadRampEnd != null)
                        {
                            // 10.2.4.6 Validate that the TBD has been extended	
                            List<QIMsg> lstQIMsg = phasectrl.qIMsgs.FindAll(x => x.msgType == MsgType.HDR_POWER_TRANSMITTER_ID && x.iMsgInd > msgLoadRampEnd.iMsgInd);
                            // TestStep3 is passed in so the helper can set its result. Only a
                            // positive returned index counts as found. Otherwise step 3 is added
                            // without a further update here.
                            int MsgInd = ObjComm.obj_MPPhelper.IsconsecutiveXCE(TestStep3, out _, out _, lstQIMsg, 3, 10);
                            if (MsgInd > 0)
                            {
                                TestStep3.UpdateTestResult(TestResult.PASS);
                                testobj.AddTest(TestStep3);
                                //find first instance of XCE <= 3
                                QIMsg qiMsg = lstQIMsg.Find(x => x.iMsgInd == MsgInd);
                                // dblVRectAvg stays 0 unless a packet is located, and 0 is below
                                // 13.7. A missing packet therefore lands in the FAIL branch, which
                                // keeps qiMsg non-null wherever the PASS branch dereferences it.
                                double dblVRectAvg = 0;
                                if (qiMsg != null)
                                {
                                    // The averaging call receives the packet's dStopTime and a
                                    // 0.01 span. The mapping calls below mark dStopTime to
                                    // dStopTime + 0.01, so the report points at the same interval.
                                    dblVRectAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qiMsg.dStopTime, 0.01);
                                }
                                else
                                {
                                    // Fallback when no packet carries the returned index: scan the
                                    // post-ramp packets in order and take the first one whose XCE
                                    // is at or below 3.
                                    foreach (QIMsg pktQi in lstQIMsg)
                                    {
                                        // Despite the variable name, the element read is XCE.
                                        // Packets without an XCE element are skipped.
                                        var msgRectVoltFloat = pktQi.iMsgElements.GetMsgElement(MsgDecodedEnum.XCE);
                                        if (msgRectVoltFloat != null)
                                        {
                                            if (msgRectVoltFloat.ParamValue <= 3)
                                            {
                                                qiMsg = pktQi;
                                                break;
                                            }
                                        }
                                    }
                                    if (qiMsg != null)
                                        dblVRectAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qiMsg.dStopTime, 0.01);

                                }
                                //13.7 to 14.3
                                if (dblVRectAvg >= 13.7)
                                {
                                    // Step 2 passes on the 13.7 V lower bound alone. Its mapping
                                    // reports the packet start time in milliseconds.
                                    TestStep2.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestStep2, qiMsg.GlobalPktIndex, qiMsg.dStopTime, qiMsg.dStopTime+0.01, "Vrect_TPR Voltage greater than 13.7V measured at " + StaticHelpers.FormatTime(qiMsg.dStartTime, Units.Timemsec));
                                    testobj.AddTest(TestStep2);

                                    
                                    // Looks up the load message for exactly 1091 mA. When none is
                                    // found, step 4 becomes ManualRequired and step 5 is never
                                    // added.
                                    AssersionMsg exactload = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 1091);
                                    if (exactload != null)
                                    {
                                        TestStep4.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestStep4, exactload, "External load current " + exactload.MsgDesc + " was applied at " + StaticHelpers.FormatTime(exactload.dStartTime, Units.Timesec));
                                        testobj.AddTest(TestStep4);
                                        // Volts times milliamps over 1000 gives watts. For
                                        // example, 14.0 × 1091 / 1000 = 15.274 W.
                                        double iLoad = dblVRectAvg * 1091 / 1000;

                  
                                        // At the 13.7 V floor of step 2, the product is 13.7 ×
                                        // 1.091 = 14.9467 W, already at or above 14.9.
                                        if (iLoad >= 14.9)
                                            TestStep5.UpdateTestResult(TestResult.PASS);
                                        else
                                            TestStep5.UpdateTestResult(TestResult.FAIL);

                                        // The description carries the computed power whether step
                                        // 5 passed or failed.
                                        TestStep5.UpdateTestDesc("Measured external load power is "+ StaticHelpers.FormatPower(iLoad));
                                        testobj.AddTest(TestStep5);
                                    }
                                    else
                                    {
                                        // A missing load message is reported as ManualRequired
                                        // rather than FAIL, asking for a new capture.
                                        TestStep4.UpdateTestResult(TestResult.ManualRequired);
                                        TestStep4.UpdateTestDesc("External Load current 1071mA was not found Verify capture and rerun");
                                        testobj.AddTest(TestStep4);
                                        
                                    }

                                }
                                else
                                {
                                    TestStep2.UpdateTestResult(TestResult.FAIL);
                                    // With no packet located there is no time range to map, so
                                    // only a plain description is set. Otherwise the measured
                                    // voltage is mapped to the packet window.
                                    if(qiMsg == null)
                                        TestStep2.UpdateTestDesc("Vrect_TPR Voltage is less than 13.7V measured value");
                                    else
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestStep2, qiMsg.GlobalPktIndex, qiMsg.dStopTime, qiMsg.dStopTime + 0.01, "Vrect_TPR Voltage is less than 13.7V measured value is " + StaticHelpers.FormatVolt(dblVRectAvg));
                                    testobj.AddTest(TestStep2);
                                }
                                
                            }
                            else
                                testobj.AddTest(TestStep3);
                            
                        }
                        else
                        {
                            // With no ramp-complete message there is no index to filter packets
                            // against, so the XCE and voltage checks are skipped and step 2 is
                            // marked ManualRequired.
                            TestStep2.UpdateTestResult(TestResult.ManualRequired);
                            TestStep2.UpdateTestDesc("Load ramp was not completed, Verify setup and rerun");
                            testobj.AddTest(TestStep2);
                        }
                    }
                    else
                    {
                        // Without a 14000 mV load step request, none of the later steps run.
                        TestStep2.UpdateTestResult(TestResult.ManualRequired);
                        TestStep2.UpdateTestDesc("Rectified voltage is not regulated to 14V, Verify setup and rerun");
                        testobj.AddTest(TestStep2);
                    }
                }
                else
                {
                    TestStep1.UpdateTestResult(TestResult.ManualRequired);
                    TestStep1.UpdateTestDesc("Expected Power transfer flow was not found, Verify setup and rerun");
                    testobj.AddTest(TestStep1);
                }
                
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id. Steps already added to testobj remain,
                // and the rest are never reported.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return status;
        }
    }

}
