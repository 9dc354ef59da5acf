/*
 * Runs one tester session for a compliance subtest and then grades the messages and rectified
 * voltages captured in it. ExecuteTestcase opens the tester service, drives communication and a
 * ping, waits for valid messages, and stores the captured messages in qIvalidationhelpers.
 * ValidateTest must run after it: it reads the first stored helper and hands it to
 * ValidateSubtest1. ValidateSubtest1 finds the Control Error +60 phase, checks the packets of the
 * earlier phases, and samples voltages after the +60 packet. All outcomes are written into the
 * TestResultObject of testCase, not into the methods' return values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Windows.Forms;
using QiDataResultsModel;
namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// Test case object that a runner drives through ExecuteTestcase and then ValidateTest; the two
    /// calls share state only through the validation helper list and testCase.
    /// </summary>
    public class TD_5_3_5_4_Test_20a : iTestCase
    {
        /// <summary>
        /// Tester communication object; it is created in the constructor and used for service
        /// control, waits and packet helpers.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Holds the test id and result object; it must be set through testCase before
        /// ExecuteTestcase, which reads testObj.TestId and TestResultObject.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with one entry per selected run; ValidateTest treats an empty
        /// list as a failed capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// QiDataResultsModel.testCasesDetails Class object
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        /// <summary>
        /// QI_TesterCommCfg Class object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>
        /// Validation helper for TestID 
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


        /// <summary>
        /// Default constructor 
        /// </summary>
        public TD_5_3_5_4_Test_20a()
        {
            // Fetches the shared tester configuration object through its factory with the flag
            // false, rather than constructing one.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty so that ValidateTest reports INVALID_COMM if ExecuteTestcase never
            // captured anything.
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// This method is helper method for testrun from RunSelected Option
        /// </summary>
        /// <returns>bool</returns>
        public bool ExecuteTestcase()
        {
            // Never changes, so the method returns false; callers read the outcome from
            // testCase.TestResultObject.
            bool bret = false;
            // Opens the tester service for this test id; Stop_Service at the end closes it whether
            // or not the case was selected.
            ObjComm.Start_Service(testObj.TestId, null, false, 223);
            // The fixed coil is used for the ping, the subtest record and the stored helper, but
            // not for establishing communication.
            CoilType enmCoil = CoilType.FIXEDCOIL;
            // Subtest tag stored with the captured messages so the validator knows which subtest
            // they belong to.
            ComplianceSubtestEnum enmSubTest = ComplianceSubtestEnum.SUBTEST_1_selected_PRU_Static_Cal;

            // Unselected cases skip all capture, so ValidateTest later finds an empty helper list.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Operator instruction text that is built here but not passed to any call in this
                // method.
                string strMeasureInstr = "Monitor Picoscope application and measure from Control Error Value +60 to next Control Error packet .," + Environment.NewLine + "Update Measured values.";
                // Starts the test case through the common library with the fixed-coil type.
                ObjComm.StartTestCase(24, 1, enmCoil, false); //Common API in QI_CommLib

                // Communication is established with the moving-coil type passed explicitly, while
                // the ping that follows uses enmCoil.
                ObjComm.Pol_UserInteractions(TestAction.EstablishCommunication, CoilType.MOVINGCOIL);
                // A 500 wait separates establishing communication from the standard ping.
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.STD_PING, enmCoil);
                // Blocks until valid messages arrive or the five-minute delay passes, and reports
                // progress with the status message built by AddStatusMsgs20a.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs20a());

                // Skip flag is a static on CommonHelper, so it reflects whatever the shared helper
                // last set.
                if (CommonHelper.IsSkip_testCase)
                {
                    // Marks the case SKIP; ValidateTest sees this, resets it to UNSPECIFIED and
                    // runs no subtest checks.
                    testCase.TestResultObject.UpdateTestResult(TestResult.TESTRESULT_SKIP);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }
                // The helper is stored even on skip, so the list count is above zero and
                // ValidateTest takes the skip branch rather than reporting a failed capture.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), enmSubTest, enmCoil));
            }

            // Runs for selected and unselected cases alike, pairing with Start_Service above.
            ObjComm.Stop_Service(testObj.TestId, null);

            return bret;
        }

        /// <summary>
        /// Validates the captured messages of the test case
        /// </summary>
        /// <returns>bool</returns>
        public bool ValidateTest()
        {
            // Returned unchanged; the result lives in testCase.TestResultObject.
            bool bret = false;
            try
            {
                // Only the first helper, index 0, is validated, even if repeated runs added more.
                if (qIvalidationhelpers.Count > 0)
                {
                    // Local alias to the shared result object that ValidateSubtest1 appends
                    // sub-results to.
                    QiDataResultsModel.QITestResult testobj = testCase.TestResultObject;
                    // A skipped run is turned back to UNSPECIFIED here, and no sub-results are
                    // added.
                    if (testobj.TestResult == TestResult.TESTRESULT_SKIP)
                        testobj.TestResult = TestResult.TESTRESULT_UNSPECIFIED;
                    else
                        ValidateSubtest1(testobj, qIvalidationhelpers[0]);
                }
                else
                {
                    // Reached when ExecuteTestcase did not store any captured messages, for
                    // example when the case was not selected.
                    testCase.TestResultObject.UpdateTestResult(TestResult.TESTRESULT_INVALID_COMM);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                // Any exception from validation is only logged with the test id, so sub-results
                // added before the throw stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex?.ToString());
            }
            // Always false, as in ExecuteTestcase.
            return bret;
        }

        /// <summary>
        /// Helper method to ValidateSubtest in validator
        /// </summary>
        /// <returns>bool</returns>
        public bool ValidateSubtest1(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QipktData)
        {
            // Never set; the sub-results added to testobj carry the verdicts.
            bool bret = false;

            // Twelve sub-results are created up front with indices 1 to 12; only those reached by
            // the branches below are added to testobj.
            QITestResult testResult_TD_5_3_5_4_20_a_1a = new QITestResult("TD 5_3_5_4_#20(a)(1.a) : Establish communication with BSUT to a rectified voltage Vr=7V.", 1);
            QITestResult testResult_TD_5_3_5_4_20_a_1b = new QITestResult("TD 5_3_5_4_#20(a)(1.b) : Verify Signal strength packet", 2);
            QITestResult testResult_TD_5_3_5_4_20_a_1c = new QITestResult("TD 5_3_5_4_#20(a)(1.c) : Verify Identification packet", 3);
            QITestResult testResult_TD_5_3_5_4_20_a_1d = new QITestResult("TD 5_3_5_4_#20(a)(1.d) : Verify Power control hold off Packet", 4);
            QITestResult testResult_TD_5_3_5_4_20_a_1e = new QITestResult("TD 5_3_5_4_#20(a)(1.e) : Verify Configuration Packet", 5);
            QITestResult testResult_TD_5_3_5_4_20_a_1f = new QITestResult("TD 5_3_5_4_#20(a)(1.f) : Verify Tstart = 15ms", 6);
            QITestResult testResult_TD_5_3_5_4_20_a_3a = new QITestResult("TD 5_3_5_4_#20(a)(3) : Measure rectified voltage V1", 7);
            QITestResult testResult_TD_5_3_5_4_20_a_3b = new QITestResult("TD 5_3_5_4_#20(a)(3) : Measure rectified voltage V2", 8);
            QITestResult testResult_TD_5_3_5_4_20_a_3c = new QITestResult("TD 5_3_5_4_#20(a)(3) : Measure rectified voltage V3", 9);
            QITestResult testResult_TD_5_3_5_4_20_a_3d = new QITestResult("TD 5_3_5_4_#20(a)(3) : Measure rectified voltage Vmin", 10);
            QITestResult testResult_TD_5_3_5_4_20_a_3e = new QITestResult("TD 5_3_5_4_#20(a)(3) : Measure rectified voltage Vmax", 11);
            QITestResult testResult_TD_5_3_5_4_20_a_3f = new QITestResult("TD 5_3_5_4_#20(a)(3) : Verify CE +60 packet", 12);
            // Packets pulled from the phases before the +60 phase; each lookup asks for occurrence
            // 1.
            QIMsg SSPMsg = null;
            QIMsg IdentificationMsg = null, ConfigurationMsg = null, PowerControlHoldOffMsg = null;

            /*Get current controlerror +60 phase */
            QIPhaseControl ctrlerrorPhase = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(QipktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Control_Error, 60, MsgDecodedEnum.ENUM_SELECTED_POWER_CONTROL_REALLOCATION_STEP_SIZE, false);
            /*This Test subtest is based on CE +60 phase,if phase is not present then return false*/
            if (ctrlerrorPhase != null)
            {
                // Searches back from the +60 phase index for the preceding phase of type ENUM_NP;
                // the signal strength packet is taken from that phase.
                QIPhaseControl PTphase = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.ENUM_NP, ctrlerrorPhase.index);
                // A null result here later marks 1b as INVALID_COMM rather than failed.
                SSPMsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(PTphase, MsgType.Signal_Strength, 1);
                /*Establish Communication to a rectified Voltage Vr =7V*/

                if (m_ObjComm.objhelper.ValidateBSUT_PTC(testResult_TD_5_3_5_4_20_a_1a, QipktData.QIPhaseControl, 7, 2))
                {
                    // 1a is added only after ValidateBSUT_PTC accepts the communication with
                    // arguments 7 and 2; the 7 matches the Vr=7V in its title.
                    testobj.AddTest(testResult_TD_5_3_5_4_20_a_1a);
                    /*if BSUT communicate with Tester then Signal Strength Packet value is Expected or not will be there in PTphase*/
                    if (SSPMsg != null)
                        testResult_TD_5_3_5_4_20_a_1b.UpdateTestResult(TestResult.TESTRESULT_PASS);
                    else
                    {
                        // A missing signal strength packet is treated as a communication problem,
                        // not as a device failure.
                        testResult_TD_5_3_5_4_20_a_1b.UpdateTestResult(TestResult.TESTRESULT_INVALID_COMM);
                        testResult_TD_5_3_5_4_20_a_1b.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.");
                    }
                    // 1b is added whether it passed or not.
                    testobj.AddTest(testResult_TD_5_3_5_4_20_a_1b);

                    //*Get Identification Phase present PTphase,from Identification phase we can get Identification&Configuration msg
                    QIPhaseControl IdentificationPhase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, PTphase.index);
                    /*fill the expected msges must be present in FSK phase*/
                    List<MsgType> ReceivemsgsIdentification = new List<MsgType>()
                    {MsgType.Identification,MsgType.Power_Control_Hold_off,MsgType.Configuration};
                    /*Validation Identification phase available messages,phase duration, phase period, phase parameter type*/
                    if (m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(testResult_TD_5_3_5_4_20_a_1f, IdentificationPhase, ReceivemsgsIdentification, 15, false))
                    {
                        /*get Identification msg from Identification phase messages*/
                        IdentificationMsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(IdentificationPhase, MsgType.Identification, 1);
                        /*Verify Identification msg Device Type should be tester (Power Transmitter)*/
                        m_ObjComm.objhelper.VerifyIdentificationPacket(testResult_TD_5_3_5_4_20_a_1c, IdentificationMsg, 0);

                        /*get configuration msg from Identification phase messages*/
                        ConfigurationMsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(IdentificationPhase, MsgType.Configuration, 1);
                        /*Verify Configuration msg Optional Power Profile field and Tster Plaid field value should be 1*/
                        m_ObjComm.objhelper.VerifyConfigurationPacket(testResult_TD_5_3_5_4_20_a_1e, ConfigurationMsg, 1, -1, -1, -1, -1, -1, -1, -1);

                        /*get PowerControlHoldOff msg from Identification phase messages*/
                        PowerControlHoldOffMsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(IdentificationPhase, MsgType.Power_Control_Hold_off, 1);
                        /*Verify PowerControlHoldOff msg PowerControlHoldOff field value should be 100*/
                        m_ObjComm.objhelper.VerifyPowerControlHoldOffPacket(testResult_TD_5_3_5_4_20_a_1d, PowerControlHoldOffMsg, 100);

                        /*Add result to testresult object */
                        testobj.AddTest(testResult_TD_5_3_5_4_20_a_1c);
                        // 1c, 1d and 1e are added only when the identification phase validation
                        // returns true; otherwise only 1f is recorded for that phase.
                        testobj.AddTest(testResult_TD_5_3_5_4_20_a_1d);
                        testobj.AddTest(testResult_TD_5_3_5_4_20_a_1e);
                    }
                    /*verify Tstart=15ms - time stamp value is saved to testResult_TD_5_3_5_4_20_a_1f*/
                    testobj.AddTest(testResult_TD_5_3_5_4_20_a_1f);

                    /*get Prev CE control error packet , and Next CE control error packet*/
                    QIMsg prevmsg = null, nextmsg = null;
                    //note: we need expected pkt befor and after CE +60 pkt and both CE value =0
                    for (int iMsgIndex = 0; iMsgIndex < ctrlerrorPhase.qIMsgs.Count - 1; iMsgIndex++)
                    {
                        // Scans the +60 phase for Control Error packets; the loop stops at Count -
                        // 1 so that the index + 1 access below stays in range.
                        if (ctrlerrorPhase.qIMsgs[iMsgIndex].msgType == MsgType.Control_Error)
                        {
                            // Reads the same decoded element that was used to locate the +60
                            // phase.
                            var DecodedItem1 = m_ObjComm.objhelper.GetQIdecodedElement(ctrlerrorPhase.qIMsgs[iMsgIndex].iMsgElements, MsgDecodedEnum.ENUM_SELECTED_POWER_CONTROL_REALLOCATION_STEP_SIZE);
                            // A candidate needs that element to be present and equal to 60.
                            if (DecodedItem1 != null && DecodedItem1.ParamValue == 60)
                            {
                                // Looks for the nearest earlier Control Error packet before this
                                // packet's message index.
                                QIMsg prevcemsg = m_ObjComm.objhelper.GetPrevQImessage(ctrlerrorPhase.qIMsgs, false, MsgType.Control_Error, MsgCategory.Any, 0, ctrlerrorPhase.qIMsgs[iMsgIndex].iMsgInd);
                                // Takes the message just before the +60 candidate, looked up by
                                // device type element.
                                QIMsg prevonemsg = m_ObjComm.objhelper.GetImmediateQImsg(ctrlerrorPhase.qIMsgs, ctrlerrorPhase.qIMsgs[iMsgIndex], false,
                                    MsgDecodedEnum.ENUM_DEVICE_TYPE);
                                // A candidate directly preceded by any of the four received power
                                // packet types is rejected.
                                if (prevonemsg.msgType == MsgType.MSG_RECEIVED_POWER_8BIT || prevonemsg.msgType == MsgType.MSG_RECEIVED_POWER_8BIT_ALT || prevonemsg.msgType == MsgType.MSG_RECEIVED_POWER_EPP || prevonemsg.msgType == MsgType.MSG_RECEIVED_POWER_EPP_ALT)
                                {
                                    // Moves on to the next message instead of searching around
                                    // this candidate.
                                    continue;
                                }
                                // The search for the next Control Error starts at the following
                                // message's index, so the +60 packet itself cannot match.
                                QIMsg nextcemsg = m_ObjComm.objhelper.GetNextQImessage(ctrlerrorPhase.qIMsgs, false, MsgType.Control_Error,
                                    MsgCategory.Any, 0, ctrlerrorPhase.qIMsgs[iMsgIndex + 1].iMsgInd);
                                // Both neighbouring Control Error packets must exist.
                                if (prevcemsg != null && nextcemsg != null)
                                {
                                    // Both neighbours must carry Control Error value 0 for the
                                    // candidate to count.
                                    if (m_ObjComm.objhelper.VerifyControlErrorExpectedValue(prevcemsg, 0) &&
                                        m_ObjComm.objhelper.VerifyControlErrorExpectedValue(nextcemsg, 0))
                                    {
                                        //send +60 when CE =0
                                        prevmsg = nextcemsg; nextmsg = ctrlerrorPhase.qIMsgs[iMsgIndex];
                                        // Keeps the first qualifying candidate. nextmsg holds the
                                        // +60 packet and prevmsg holds the following zero-value
                                        // packet.
                                        break;
                                    }

                                }
                            }
                        }

                    }
                    // Without a qualifying +60 packet, only 3f is recorded, as INVALID_COMM.
                    if (nextmsg != null)
                    {
                        // These are filled by the out overload at 223; start_t and stop_t start at
                        // the packet's stop time and are then overwritten.
                        double d_lowestvalue = 0.0, d_highestvalue = 0.0;
                        double start_t = nextmsg.dStopTime;
                        double stop_t = nextmsg.dStopTime;

                        // V1 is the average at 0.05 after the +60 packet's stop time over a 0.002
                        // span; all samples use first argument 2.
                        double d_measuredValue = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, nextmsg.dStopTime + 0.05, 0.002, "");
                        // V2 is sampled at stop time + 0.123 and V3 at + 0.223, with the same
                        // 0.002 span.
                        double d_measuredValue1 = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, nextmsg.dStopTime + 0.123, 0.002, "");
                        double d_measuredValue2 = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, nextmsg.dStopTime + 0.223, 0.002, "");
                        // Min/max window begins at + 0.050 and lasts 0.073, so it ends at + 0.123,
                        // the V2 offset. start_t and stop_t receive the times used below for Vmin
                        // and Vmax.
                        AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, nextmsg.dStopTime + 0.050, 0.073, out d_lowestvalue, out d_highestvalue, out start_t, out stop_t, 10);

                        // When a +60 packet is found, 3f is marked as passed here and is added to
                        // testobj after the voltage subtests.
                        testResult_TD_5_3_5_4_20_a_3f.UpdateTestResult(TestResult.TESTRESULT_PASS);

                        // The reported value averages over 0.05 from the +60 packet's start time,
                        // not from the sample points used in the checks.
                        testResult_TD_5_3_5_4_20_a_3f.UpdateTestDesc("Control error packet with value +60 is measured at : " + StaticHelpers.FormatTime(nextmsg.dStartTime, Units.MILLI) + " measured value is " + StaticHelpers.FormatVolt(FWAppObj.FWHost.RTDataManager.GetAverageValue(2, nextmsg.dStartTime, 0.05, ""), Units.MILLI, 3));
                        // prevmsg is reported as the value-0 packet, because it was checked for CE
                        // 0 in the loop.
                        testResult_TD_5_3_5_4_20_a_3f.UpdateTestDesc("Control error packet with value 0 is measured at : " + StaticHelpers.FormatTime(prevmsg.dStartTime, Units.MILLI) + " measured value is " + StaticHelpers.FormatVolt(FWAppObj.FWHost.RTDataManager.GetAverageValue(2, prevmsg.dStartTime, 0.05, ""), Units.MILLI, 3));

                        #region Test case 4.3
                        // V1 must lie in 6.86 to 7.14; for example 7.00 passes and 7.20 fails.
                        if (d_measuredValue < 6.86 || d_measuredValue > 7.14)
                            testResult_TD_5_3_5_4_20_a_3a.UpdateTestResult(TestResult.TESTRESULT_FAILED);
                        else
                            testResult_TD_5_3_5_4_20_a_3a.UpdateTestResult(TestResult.TESTRESULT_PASS);
                        // V2 must lie in 7.2 to 9 inclusive; for example 8.0 passes.
                        if (d_measuredValue1 < 7.2 || d_measuredValue1 > 9)
                            testResult_TD_5_3_5_4_20_a_3b.UpdateTestResult(TestResult.TESTRESULT_FAILED);
                        else
                            testResult_TD_5_3_5_4_20_a_3b.UpdateTestResult(TestResult.TESTRESULT_PASS);
                        // V3 must be within ±2% of V2; with V2 = 8.0 the band is 7.84 to 8.16.
                        if (d_measuredValue2 < d_measuredValue1 - (d_measuredValue1 * 0.02) || d_measuredValue2 > d_measuredValue1 + (d_measuredValue1 * 0.02))
                            testResult_TD_5_3_5_4_20_a_3c.UpdateTestResult(TestResult.TESTRESULT_FAILED);
                        else
                            testResult_TD_5_3_5_4_20_a_3c.UpdateTestResult(TestResult.TESTRESULT_PASS);
                        // Vmin must lie between 98% of V1 and V2; with V1 = 7.0 and V2 = 8.0 that
                        // is 6.86 to 8.0.
                        if (d_lowestvalue < (d_measuredValue - (d_measuredValue * 2 / 100)) || d_lowestvalue > d_measuredValue1)
                            testResult_TD_5_3_5_4_20_a_3d.UpdateTestResult(TestResult.TESTRESULT_FAILED);
                        else
                            testResult_TD_5_3_5_4_20_a_3d.UpdateTestResult(TestResult.TESTRESULT_PASS);
                        // Vmax must lie between V2 and V2 plus a quarter of the rise V2 − V1; with
                        // 7.0 and 8.0 that is 8.0 to 8.25.
                        if (d_highestvalue < d_measuredValue1 || d_highestvalue > d_measuredValue1 + (d_measuredValue1 - d_measuredValue) / 4)
                            testResult_TD_5_3_5_4_20_a_3e.UpdateTestResult(TestResult.TESTRESULT_FAILED);
                        else
                            testResult_TD_5_3_5_4_20_a_3e.UpdateTestResult(TestResult.TESTRESULT_PASS);
                        // Sample times are printed in seconds with the "##.####" format, so a stop
                        // time of 1.2 prints as 1.25 for V1.
                        testResult_TD_5_3_5_4_20_a_3a.UpdateTestDesc("Measured Rectified Voltage V1 is "
                            + StaticHelpers.FormatVolt(d_measuredValue, AppFrameWork.Units.MILLI, 3)
                            + " at " + (nextmsg.dStopTime + 0.05).ToString("##.####") + "S , Limits: [6.86V ~ 7.14V]");
                        testResult_TD_5_3_5_4_20_a_3b.UpdateTestDesc("Measured Rectified Voltage V2 is "
                            + StaticHelpers.FormatVolt(d_measuredValue1, AppFrameWork.Units.MILLI, 3)
                            + " at " + (nextmsg.dStopTime + 0.123).ToString("##.####") + "S , Limits: [7.2V ~ 9.0V]");
                        // The printed V3 limits recompute the same ±2% band that the check at 241
                        // uses.
                        testResult_TD_5_3_5_4_20_a_3c.UpdateTestDesc("Measured Rectified Voltage V3 is "
                            + StaticHelpers.FormatVolt(d_measuredValue2, AppFrameWork.Units.MILLI, 3)
                            + " at " + (nextmsg.dStopTime + 0.223).ToString("##.####") + "S , "
                            + "Limits: [" + (d_measuredValue1 - (d_measuredValue1 * 0.02)).ToString("##.####") + "V ~ "
                            + (d_measuredValue1 + (d_measuredValue1 * 0.02)).ToString("##.####") + "V]");
                        // The printed Vmin limits repeat the bounds from 245, and the time shown
                        // is start_t from the min/max call.
                        testResult_TD_5_3_5_4_20_a_3d.UpdateTestDesc("Measured Rectified Voltage Vmin is "
                            + StaticHelpers.FormatVolt(d_lowestvalue, AppFrameWork.Units.MILLI, 3)
                            + " at " + start_t.ToString("##.####") + "S , "
                            + "Limits: [" + (d_measuredValue - (d_measuredValue * 2 / 100)).ToString("##.####") + "V ~ "
                            + (d_measuredValue1).ToString("##.####") + "V]");
                        // The printed Vmax limits repeat the bounds from 249, and the time shown
                        // is stop_t.
                        testResult_TD_5_3_5_4_20_a_3e.UpdateTestDesc("Measured Rectified Voltage Vmax is "
                            + StaticHelpers.FormatVolt(d_highestvalue, AppFrameWork.Units.MILLI, 3)
                            + " at " + stop_t.ToString("##.####") + "S , "
                            + "Limits: [" + (d_measuredValue1).ToString("##.####") + "V ~ "
                            + (d_measuredValue1 + (d_measuredValue1 - d_measuredValue) / 4).ToString("##.####") + "V]");

                        // Each voltage result is linked to the +60 packet's global index and to
                        // its own sample time as both start and end.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResult_TD_5_3_5_4_20_a_3a, nextmsg.GlobalPktIndex,
                                                        nextmsg.dStopTime + 0.05, nextmsg.dStopTime + 0.05);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResult_TD_5_3_5_4_20_a_3b, nextmsg.GlobalPktIndex,
                                                        nextmsg.dStopTime + 0.123, nextmsg.dStopTime + 0.123);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResult_TD_5_3_5_4_20_a_3c, nextmsg.GlobalPktIndex,
                                                        nextmsg.dStopTime + 0.223, nextmsg.dStopTime + 0.223);
                        // Vmin and Vmax are linked to the times returned by the min/max call
                        // instead of fixed offsets.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResult_TD_5_3_5_4_20_a_3d, nextmsg.GlobalPktIndex, start_t, start_t);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResult_TD_5_3_5_4_20_a_3e, nextmsg.GlobalPktIndex, stop_t, stop_t);
                        #endregion
                        // Results are added in order 3a to 3e, then 3f, so the +60 check appears
                        // after the voltage checks.
                        testobj.AddTest(testResult_TD_5_3_5_4_20_a_3a);
                        testobj.AddTest(testResult_TD_5_3_5_4_20_a_3b);
                        testobj.AddTest(testResult_TD_5_3_5_4_20_a_3c);
                        testobj.AddTest(testResult_TD_5_3_5_4_20_a_3d);
                        testobj.AddTest(testResult_TD_5_3_5_4_20_a_3e);
                        testobj.AddTest(testResult_TD_5_3_5_4_20_a_3f);

                    }
                    else
                    {
                        // No Control Error +60 packet met the neighbour rules, so none of the
                        // voltage checks are recorded.
                        testResult_TD_5_3_5_4_20_a_3f.UpdateTestResult(TestResult.TESTRESULT_INVALID_COMM);
                        testResult_TD_5_3_5_4_20_a_3f.UpdateTestDesc("Tester could send Control Error Message with Control Error value +60.");
                        testobj.AddTest(testResult_TD_5_3_5_4_20_a_3f);
                    }

                }
                else
                {
                    // Keeps any verdict that ValidateBSUT_PTC already wrote into 1a; a default is
                    // filled in only when it left 1a UNSPECIFIED.
                    if (testResult_TD_5_3_5_4_20_a_1a.TestResult == TestResult.TESTRESULT_UNSPECIFIED)
                    {
                        testResult_TD_5_3_5_4_20_a_1a.UpdateTestResult(TestResult.TESTRESULT_INVALID_COMM);
                        testResult_TD_5_3_5_4_20_a_1a.UpdateTestDesc("Could not found expected message in PTphase, Verify setup and re-run again.");
                    }
                    testobj.AddTest(testResult_TD_5_3_5_4_20_a_1a);
                }
            }
            else
            {
                // Without a +60 phase nothing else can be located, so 1a is the only sub-result
                // added.
                testResult_TD_5_3_5_4_20_a_1a.UpdateTestResult(TestResult.TESTRESULT_INVALID_COMM);
                testResult_TD_5_3_5_4_20_a_1a.UpdateTestDesc("Tester could not establish connection to power transfer phase,Verify setup and re-run again.");
                testobj.AddTest(testResult_TD_5_3_5_4_20_a_1a);
            }
            return bret;
        }
        /// <summary>
        /// Builds the progress status used by the wait in ExecuteTestcase: one element watching for
        /// Control_Error with the arguments shown, plus the texts for the received and
        /// not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs20a()
        {
            List<StatusMessageElement> _elmnt = new List<StatusMessageElement>();
            // Arguments false, 3 and the device type element are passed to the element constructor
            // as they stand.
            StatusMessageElement obj1 = new StatusMessageElement(MsgType.Control_Error, false, 3, MsgDecodedEnum.ENUM_DEVICE_TYPE);
            obj1.strReceivedExpData = "Tester entered Power Transfer Phase";
            obj1.strNotreceivedExpData = "Tester yet to enter Power Transfer Phase, please adjust the coil !";
            _elmnt.Add(obj1);
            // The element list is wrapped with the value 4 passed to the StatusMessage
            // constructor.
            return new StatusMessage(_elmnt, 4);
        }

    }
}
