/*
 * Runs a wireless-power transmitter test for EPP devices in two stages that share the tester
 * connection, the test record and the captured-message list. ExecuteTestcase starts the tester
 * service and prompts the operator, then waits until a Control Error status is seen and stores the
 * captured messages. ValidateTest then checks the stored capture in ValidateSubtestEPP1. That
 * method finds a +60 control-error step in power transfer, checks the earlier selection and
 * reconfiguration packets, and compares rectified-voltage samples taken at fixed offsets after the
 * step against limits. ValidateTest depends on ExecuteTestcase having filled the list first.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using ModuleHelperTPR = QiDataModelTPR.ModuleHelperTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// QI Test Case to verify TX - 5_3_5_4 TEST_MP_TX_SYSCTRL_POWXFER_LDSTP.
    /// </summary>
    public class TD_5_3_5_4_Test_MP_TX_SYSCTRL_POWXFER_LDSTP_TC1 : iTestCase
    {
        /// <summary>
        /// Tester connection fetched in the constructor; every tester interaction and packet lookup
        /// in this class goes through it or its objhelper.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase; ValidateTest only looks at its count and its first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Creates the list empty, so a ValidateTest call without a prior capture takes the
        /// no-messages branch.
        /// </summary>
        public TD_5_3_5_4_Test_MP_TX_SYSCTRL_POWXFER_LDSTP_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bStatus = false;

            // Non-EPP devices are marked NA without any capture, which leaves the list empty for
            // ValidateTest.
            if (LordeLix.QIHelper._dutProfile == DutProfile.EPP)
            {
                // This start and the Stop_Service call below bracket the capture; the stop also
                // runs when the case is not selected.
                m_ObjComm.Start_Service(testObj.TestId, null, false, 223);
                // This coil type is passed to StartTestCase, to the continue-stimulus prompt and
                // to the validation helper, while the placement prompt uses MP_A9.
                CoilType CType = CoilType.MP_A11;
                CType = CoilType.MP_A11;
                if (testCase.TestResultObject.m_IsSelected)
                {
                   
                    m_ObjComm.StartTestCase(24, 4, CType, true, true,true);
                    m_ObjComm.Pol_UserInteractions(TestAction.PlaceBSUTOnTestStand, CoilType.MP_A9, true, true, false);
                    m_ObjComm.Pol_UserInteractions(TestAction.ContinuestimulusUntilResultObtained, CType, true, true, false);

                    // Blocks until the status message from AddStatusMsgsTC1a is satisfied or the
                    // three-minute timing parameter runs out.
                    m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._3_MinutesDelay, m_ObjComm.iFWmsupdateCount
                                                   , AddStatusMsgsTC1a());

                    // A skipped run is still stored below, so ValidateTest sees a non-empty list
                    // and turns SKIPPED into NA rather than Error.
                    if (QiDataResultsModel.CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }

                    // Stores the messages collected so far whether or not the wait succeeded, so
                    // validation works on whatever was captured.
                    qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.Compliance,CType));
                }
                m_ObjComm.Stop_Service(testObj.TestId, null, false);
            }
            else
            {
                // Setting NA here matters because ValidateTest reports Error for an empty list
                // only when the result is not already NA.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("This test case is applicable only to EPP's.", -1);
            }
            return bStatus;
        }

        public bool ValidateTest()
        {
            bool bStatus = false;
            try
            {
                // Three outcomes: captured and skipped becomes NA, captured and not skipped runs
                // the subtests, and nothing captured becomes Error unless already NA.
                if (qIvalidationhelpers.Count > 0)
                {
                    QiDataResultsModel.QITestResult testobj = testCase.TestResultObject;
                    if (testobj.TestResult == TestResult.SKIPPED)
                        testobj.TestResult = TestResult.NA;
                    else
                        ValidateSubtestEPP1(testobj,qIvalidationhelpers[0]);
                
                }
                else if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so subtests already added stay in the
                // result as they were.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex.ToString());
            }

            return bStatus;
        }

        /// <summary>
        /// This method is used to validate the EPP test with will cover all sub test cases in TD 5_3_5_4
        /// </summary>
        /// <param name="testobj">QITestResult object</param>
        /// <param name="QipktData">qi walk in list</param>
        /// <returns>bool</returns>
        public bool ValidateSubtestEPP1(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QipktData)
        {
            // Twelve subtest records are created up front, but each is added only on certain
            // paths: if no suitable power transfer phase exists, only test1 is reported.
            bool bStatus = false;
            QITestResult test1 = new QITestResult("TD 5_3_5_4 : Establish communication with BSUT to a rectified voltage Vr=7V.", 1);
            QITestResult test2 = new QITestResult("TD 5_3_5_4 : Verify Signal strength packet", 2);
            QITestResult test3 = new QITestResult("TD 5_3_5_4 : Verify Identification packet", 3);
            QITestResult test4 = new QITestResult("TD 5_3_5_4 : Verify Power control hold off Packet", 4);
            QITestResult test5 = new QITestResult("TD 5_3_5_4 : Verify Configuration Packet", 5);
            QITestResult test6 = new QITestResult("TD 5_3_5_4 : Verify Tstart = 15ms", 6);
            QITestResult test7 = new QITestResult("TD 5_3_5_4 : Measure rectified voltage V1", 7);
            QITestResult test8 = new QITestResult("TD 5_3_5_4 : Measure rectified voltage V2", 8);
            QITestResult test9 = new QITestResult("TD 5_3_5_4 : Measure rectified voltage V3", 9);
            QITestResult test10 = new QITestResult("TD 5_3_5_4 : Measure rectified voltage Vmin", 10);
            QITestResult test11 = new QITestResult("TD 5_3_5_4 : Measure rectified voltage Vmax", 11);
            QITestResult test12 = new QITestResult("TD 5_3_5_4 : Verify CE +60 packet", 12);
            QIMsg pktID = null;
            QIMsg pkt2bincfg = null;
            
            
            // Looks for a power transfer phase containing a Control Error whose decoded value is
            // 60; this phase is the anchor for every later lookup and for the voltage scan.
            QIPhaseControl phase = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(QipktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Control_Error, 60, MsgDecodedEnum.ControlError, false); //Get Power transfer phase
            if (phase != null)
            {
                
                // The selection phase is located backwards from the power transfer phase index,
                // and the signal strength packet is taken from it.
                QIPhaseControl prevphase = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.Selection_Phase, phase.index);
                QIMsg sigstrenth = m_ObjComm.objhelper.GetExpectedPacketfromPhase(prevphase, MsgType.SignalStrenghth, 1); 

                //Step 1. Establish communication with BSUT to a rectified voltage Vr=7V.
                if (m_ObjComm.objhelper.ValidateBSUT_PTC(test1, QipktData.QIPhaseControl, 7.0, 0, true, false))
                    test1.UpdateTestResult(TestResult.PASS);
                else test1.UpdateTestResult(TestResult.Error);
                // test1 is added before any other step so it always leads the list on this path.
                testobj.AddTest(test1);

                //Step 2. Verify Signal strength packet
                if (sigstrenth != null)
                    test2.UpdateTestResult(TestResult.PASS);
                else
                {
                    // A missing signal strength packet is reported as Error, not FAIL, and the
                    // description asks for the setup to be checked.
                    test2.UpdateTestResult(TestResult.Error);
                    test2.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.", -1);
                }
                testobj.AddTest(test2);

                //Step 3. Verify Identification packet . Re configuration phase
                QIPhaseControl reconfigPhase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl , Phase_Type.ReConfiguration , prevphase.index);
                List<MsgType> ExpectedMsgs = new List<MsgType>() { MsgType.Identification, MsgType.PropertyResponse, MsgType.Configuration };
                // test6 is filled by this call and added after the block in every case. test3,
                // test4 and test5 are added only when this validation succeeds; otherwise they
                // never appear in the result.
                if (m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(test6, reconfigPhase, ExpectedMsgs, 15, false, 0.25))
                {
                    pktID = m_ObjComm.objhelper.GetExpectedPacketfromPhase(reconfigPhase, MsgType.Identification, 1); //Identification pkt
                    pkt2bincfg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(reconfigPhase, MsgType.Configuration, 1); //BInCfg pkt
                    QIMsg pktPower_hold = m_ObjComm.objhelper.GetExpectedPacketfromPhase(reconfigPhase, MsgType.PropertyResponse, 1); //Power Hold off

                    // Packets not found in the phase are passed as null to the verify helpers.
                    m_ObjComm.objhelper.VerifyIdentificationPacket(test3, pktID);
                    m_ObjComm.objhelper.VerifyConfigurationPacket(test5, pkt2bincfg, 1);
                    m_ObjComm.objhelper.VerifyPowerControlHoldOffPacket(test4, pktPower_hold, 50);

                    testobj.AddTest(test3);
                    testobj.AddTest(test4);
                    testobj.AddTest(test5);
                }

                //Step 4. Verify 2 bin config message received by TX should be transmitted with in 15 ms.
                testobj.AddTest(test6);

                //Step 5 , 6 & 7. Rectified Voltage checks
                QIMsg controlErrorminus = null;
                QIMsg controlError = null;
                // Takes the first +60 Control Error that meets all of these: the immediately
                // following message is not RTC, BiState, SuccessCounts or PowerBuffer; another
                // message follows; and the previous and next control errors both verify as 0. That
                // isolates a single +60 step between zero packets.
                for (int qipktInd = 0; qipktInd < phase.qIMsgs.Count; qipktInd++)
                {
                    if (phase.qIMsgs[qipktInd].msgType == MsgType.Control_Error) //ControlError pkt
                    {
                        QIMsgElement ctrlerror = m_ObjComm.objhelper.GetQIdecodedElement(phase.qIMsgs[qipktInd].iMsgElements, MsgDecodedEnum.ControlError);  //ControlError is 0 or 60
                        // If the decoded element is missing, the null-conditional gives null,
                        // which never equals 60, so the packet is passed over.
                        if (ctrlerror?.ParamValue == 60)
                        {
                            QIMsg prevControlErr = m_ObjComm.objhelper.GetPrevQImessage(phase.qIMsgs, false, MsgType.Control_Error, MsgCategory.Subtype, 0, phase.qIMsgs[qipktInd].iMsgInd);
                            QIMsg immediateMsg = m_ObjComm.objhelper.GetImmediateQImsg(phase.qIMsgs, phase.qIMsgs[qipktInd], false, MsgDecodedEnum.CommunicationRetryCount);
                            
                            // If no immediate message is found, all four comparisons with null are
                            // true and the candidate stays eligible.
                            if (immediateMsg?.msgType != MsgType.RTC && immediateMsg?.msgType != MsgType.BiState
                                && immediateMsg?.msgType != MsgType.SuccessCounts && immediateMsg?.msgType != MsgType.PowerBuffer)
                            {
                                // Guards the index + 1 access below, so a +60 packet at the end of
                                // the phase is never chosen.
                                if (qipktInd + 1 < phase.qIMsgs.Count)
                                {
                                    // Searches forward for the next control error starting from
                                    // the message right after the +60 packet.
                                    QIMsg nextControlErr = m_ObjComm.objhelper.GetNextQImessage(phase.qIMsgs, false, MsgType.Control_Error, MsgCategory.Subtype, 0, phase.qIMsgs[qipktInd + 1].iMsgInd);
                                    if (prevControlErr != null && nextControlErr != null)
                                    {
                                        if ((m_ObjComm.objhelper.VerifyControlErrorExpectedValue(prevControlErr, 0) &&
                                            m_ObjComm.objhelper.VerifyControlErrorExpectedValue(nextControlErr, 0)))
                                        {
                                            // The following zero packet is kept only for its
                                            // timestamp in test12's description; the voltage
                                            // timing is based on the +60 packet.
                                            controlErrorminus = nextControlErr;
                                            controlError = phase.qIMsgs[qipktInd];
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                //test Started here!
                if (controlError != null)
                {
                    test12.UpdateTestResult(TestResult.PASS);
                    // controlErrorminus is always set together with controlError at the break, so
                    // it is non-null here.
                    test12.UpdateTestDesc("Control error packet with value +60 is measured at : " + StaticHelpers.FormatTime(controlError.dStartTime));
                    test12.UpdateTestDesc("Control error packet with value 0 is measured at : " + StaticHelpers.FormatTime(controlErrorminus.dStartTime));

                    // Offsets in seconds from the +60 packet's stop time. For example, a stop at
                    // 2.000 s gives sample points at 2.025, 2.073 and 2.173 s.
                    double time1 = 0.025;
                    double time2 = 0.073;
                    double time3 = 0.173;

                    double dvrmin = 0;
                    double dvrmax = 0;
                    double t_measvrmin = controlError.dStopTime;
                    double t_measvrmax = controlError.dStopTime;

                    // The three point readings use the same channel and window arguments and
                    // differ only in start time.
                    double vr1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, controlError.dStopTime + time1, 0.002, "");
                    double vr2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, controlError.dStopTime + time2, 0.002, "");
                    double vr3 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, controlError.dStopTime + time3, 0.002, "");
                    // This overload returns the minimum and maximum plus their times over a 0.048
                    // span starting at the V1 point, so it ends at 0.025 + 0.048 = 0.073 s, the V2
                    // point.
                    FWAppObj.FWHost.RTDataManager.GetAverageValue(2, controlError.dStopTime + time1, 0.048, out dvrmin, out dvrmax, out t_measvrmin, out t_measvrmax, 10);

                    // update vr1 status.
                    {
                        // V1 must stay within 6.9 to 7.1 V inclusive, around the 7 V established
                        // in step 1.
                        if (vr1 < 6.9 || vr1 > 7.1)
                            test7.UpdateTestResult(TestResult.FAIL);
                        else
                            test7.UpdateTestResult(TestResult.PASS);
                    }

                    // update vr2 status.
                    {
                        // V2 must lie within 7.2 to 9.0 V inclusive, which means the voltage has
                        // risen after the +60 request.
                        if (vr2 < 7.2 || vr2 > 9.0)
                            test8.UpdateTestResult(TestResult.FAIL);
                        else
                            test8.UpdateTestResult(TestResult.PASS);
                    }

                    //update vr3 status.
                    {
                        // V3 must be within plus or minus 2 % of V2. For example, V2 = 8.0 V gives
                        // a range of 7.84 to 8.16 V.
                        if (vr3 < (vr2 - vr2 * 0.02) || vr3 > (vr2 + vr2 * 0.02))
                            test9.UpdateTestResult(TestResult.FAIL);
                        else
                            test9.UpdateTestResult(TestResult.PASS);
                    }

                    //update dvrmin status.
                    {
                        // Vmin over the V1 to V2 span must not drop below V1. For example, V1 =
                        // 7.0 V and Vmin = 6.95 V fails.
                        if (dvrmin < vr1)
                            test10.UpdateTestResult(TestResult.FAIL);
                        else
                            test10.UpdateTestResult(TestResult.PASS);
                    }

                    //update dvrmax status
                    {
                        // Vmax must be at least V2 and at most V2 plus a quarter of the V1 to V2
                        // rise. For example, V1 = 7.0 V and V2 = 8.0 V allow 8.0 to 8.25 V.
                        if (dvrmax < vr2 || dvrmax > vr2+(vr2-vr1)/4)
                            test11.UpdateTestResult(TestResult.FAIL);
                        else
                            test11.UpdateTestResult(TestResult.PASS);
                    }
                    // These descriptions repeat the limit expressions used in the checks above, so
                    // changing a limit means editing both places.
                    test7.UpdateTestDesc("Measured Rectified Voltage V1 is " + StaticHelpers.FormatVolt(vr1) + " at " + (controlError.dStopTime + time1).ToString("##.####") + "S , Limits:[6.9V ~7.1V]");
                    test8.UpdateTestDesc("Measured Rectified Voltage V2 is " + StaticHelpers.FormatVolt(vr2) + " at " + (controlError.dStopTime + time2).ToString("##.####") + "S , Limits: [7.2V ~ 9.0V]");
                    test9.UpdateTestDesc("Measured Rectified Voltage V3 is " + StaticHelpers.FormatVolt(vr3) + " at " + (controlError.dStopTime + time3).ToString("##.####") + "S , Limits: [" + (vr2 - vr2 * 0.02).ToString("##.####")+ "V ~ "+ (vr2 + vr2 * 0.02).ToString("##.####") + "V]");
                    test10.UpdateTestDesc("Measured Rectified Voltage Vmin is " + StaticHelpers.FormatVolt(dvrmin) + " at " + t_measvrmin.ToString("##.####") + "S , Limits: [>=" + vr1.ToString("##.####") + "V]");
                    test11.UpdateTestDesc("Measured Rectified Voltage Vmax is " + StaticHelpers.FormatVolt(dvrmax) + " at " + t_measvrmax.ToString("##.####") + "S , Limits: [" + vr2.ToString("##.####") + "V ~ "+ (vr2+(vr2-vr1)/4).ToString("##.####") + "V]");

                    //Measurement Object
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V1", (controlError.dStopTime + time1).ToString(), vr1.ToString(), Measurement_Unit.Volt));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V2", (controlError.dStopTime + time2).ToString(), vr2.ToString(), Measurement_Unit.Volt));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V3", (controlError.dStopTime + time3).ToString(), vr3.ToString(), Measurement_Unit.Volt));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage Vmin", (t_measvrmin).ToString(), dvrmin.ToString(), Measurement_Unit.Volt));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage Vmax", (t_measvrmax).ToString(), dvrmax.ToString(), Measurement_Unit.Volt));

                    // Each voltage result is linked to the +60 packet's global index, with its
                    // sample time used as both start and end.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(test7, controlError.GlobalPktIndex, controlError.dStopTime + time1, controlError.dStopTime + time1);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(test8, controlError.GlobalPktIndex, controlError.dStopTime + time2, controlError.dStopTime + time2);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(test9, controlError.GlobalPktIndex, controlError.dStopTime + time3, controlError.dStopTime + time3);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(test10, controlError.GlobalPktIndex, t_measvrmin, t_measvrmin);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(test11, controlError.GlobalPktIndex, t_measvrmax, t_measvrmax);

                    // Tests 7 to 12 are added in order only on this path; the other path adds
                    // test12 alone.
                    testobj.AddTest(test7);
                    testobj.AddTest(test8);
                    testobj.AddTest(test9);
                    testobj.AddTest(test10);
                    testobj.AddTest(test11);
                    testobj.AddTest(test12);

                }
                else
                {
                    // Error also covers the case where +60 packets exist but none sits between two
                    // zero control errors.
                    test12.UpdateTestResult(TestResult.Error);
                    test12.UpdateTestDesc("Tester unable to send Control Error Message with Control Error value 60.");
                    testobj.AddTest(test12);
                }
            }
            else
            {
                test1.UpdateTestResult(TestResult.Error);
                test1.UpdateTestDesc("Tester unable to send Control Error +60 packet,Verify setup and re-run again.");
                testobj.AddTest(test1);
            }


            // bStatus is returned as it was first set; outcomes are passed on through testobj.
            return bStatus;
        }

        /// <summary>
        /// Builds the status message that waitforvalidMsgs watches during capture. It holds a
        /// single Control Error element whose received and not-received texts are shown to the
        /// operator.
        /// </summary>
        public StatusMessage AddStatusMsgsTC1a()
        {
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();

            // Only the message type and the two texts assigned below are visible here; the false,
            // 1 and CommunicationRetryCount arguments are passed as they stand.
            StatusMessageElement tstelem3 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.CommunicationRetryCount);
            tstelem3.strReceivedExpData = "Tester entered Power Transfer Phase";
            tstelem3.strNotreceivedExpData = "Tester yet to enter Power Transfer Phase, please adjust the coil !";
            StatusMsgs.Add(tstelem3);

            return new StatusMessage(StatusMsgs, 4);
        }
    }
}
