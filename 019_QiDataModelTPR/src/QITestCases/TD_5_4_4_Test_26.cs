/*
 * Four Qi test cases for a PTx_TPR_1A coil each drive one capture run on the tester and then grade
 * the captured traffic. ExecuteTestcase starts the tester service and launches a numbered scenario
 * (34 to 37). It then prompts the operator to verify and connect, waits with the _3_MinutesDelay
 * timing value for the status packets listed by AddStatusMsgs, stores the captured messages in
 * qIvalidationhelpers and stops the service. ValidateTest reads that stored capture, turns a
 * skipped run into SKIPPED, and otherwise calls ValidateSubtest1, which looks up Qi phases and
 * packets in the capture and adds graded subtests to the test's result object. The calls must come
 * in that order, because validation reads element 0 of the list that execution fills.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// Test case for scenario 34. It measures the gap between the start of a PTx_PPM packet in the
    /// digital ping phase and the start of a PTx_PID packet in the power transfer phase, and passes
    /// when the gap is at most 0.5 in the capture's time units.
    /// </summary>
    public class TD_5_4_4_Test_26 : iTestCase
    {
        /// <summary>
        /// Tester communication object obtained in the constructor; every hardware call and phase
        /// lookup in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test details and result object, set by the caller through testCase. They must be
        /// assigned before ExecuteTestcase or ValidateTest runs, since both dereference them
        /// without a null check.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one capture per ExecuteTestcase run. Validation reads only index 0, so a second
        /// run on the same instance appends a capture that validation never looks at.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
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
        public TD_5_4_4_Test_26()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Creating the list here keeps qIvalidationhelpers non-null, so ValidateTest can test
            // Count even when ExecuteTestcase captured nothing.
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Captures only for a selected test; an unselected one leaves the list empty, which
        /// ValidateTest later reports as Error.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.Start_Service(testCase.TestId);
                // The four classes differ in ExecuteTestcase only by this scenario number and by
                // the status list that AddStatusMsgs builds for the wait below.
                ObjComm.StartTestCase(34, 1, CoilType.PTx_TPR_1A);
                ObjComm.Pol_UserInteractions(TestAction.USER_VERIFY, CoilType.PTx_TPR_1A);
                ObjComm.Pol_UserInteractions(TestAction.USER_CONNECT, CoilType.PTx_TPR_1A);
                // The status list from AddStatusMsgs names the packets to wait for; the 10 and 0
                // arguments are passed unchanged in all four classes.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, 0, AddStatusMsgs());
                // A skip recorded by the shared helper marks the result NOT_RUN. The capture below
                // is still stored, so ValidateTest sees a non-empty list and converts NOT_RUN into
                // SKIPPED.
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }
                // No result of the wait is checked, so the messages are stored however the wait
                // ended.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
                ObjComm.Stop_Service(testCase.TestId);
            }
            return retVal;
        }
        /// <summary>
        /// Grades the stored capture; outcomes are written into testCase.TestResultObject rather
        /// than returned.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                QITestResult testobj = testCase.TestResultObject;
                // An empty list means ExecuteTestcase did not reach its capture, for example
                // because the test was not selected, so the whole test is marked Error.
                if (qIvalidationhelpers.Count > 0)
                {
                    if (testobj.TestResult == TestResult.NOT_RUN)
                    {
                        // Set directly rather than through UpdateTestResult, and no subtests are
                        // added for a skipped run.
                        testobj.TestResult = TestResult.SKIPPED;
                    }
                    else
                    {
                        ValidateSubtest1(testobj);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                // Catches failures in this method itself, such as an unset testCase;
                // ValidateSubtest1 logs its own exceptions, so they do not reach this handler.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Finds the power transfer entry in the capture, then makes two more lookups anchored on
        /// it to get the PTx_PID and PTx_PPM packets. It grades the difference of their start times
        /// and adds one subtest to testobj.
        /// </summary>
        public bool ValidateSubtest1(QITestResult testobj)
        {
            bool retVal = false;
            try
            {
                QITestResult objsubtest1 = new QITestResult("5.4.4.4 : Verify BSUT indication Timing", 1);
                QIMsg objexppacketTindication = null;
                QIMsg objexppacketTdetected = null;
                double dCalcTimeDiff = -1;

                // Searches the captured phase list for ENTER_POWER_TRANSFER_PHASE from position 0,
                // with 5 passed as given. A null result sends control to the else branch.
                QIPhaseControl controls = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.ENTER_POWER_TRANSFER_PHASE, 0, 5);
                if (controls != null)
                {
                    // Each lookup is anchored on controls.index from the previous hit and then
                    // overwrites controls. The PTx_PID lookup must therefore run before the
                    // digital ping lookup replaces controls.
                    controls = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Power_transfer_Phase, controls.index);
                    objexppacketTindication = ObjComm.objhelper.GetExpectedPacketfromPhase(controls, MsgType.PTx_PID, 1);
                    controls = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.ENTER_DIGITALPING_PHASE, controls.index);
                    objexppacketTdetected = ObjComm.objhelper.GetExpectedPacketfromPhase(controls, MsgType.PTx_PPM, 1);
                    // For example, a PTx_PID start of 4.30 and a PTx_PPM start of 4.02 give 0.28,
                    // which is within 0.5 and passes, while 4.60 against 4.02 gives 0.58 and
                    // fails. If either packet lookup returned null, this line throws, the catch
                    // below logs it, and no subtest is added.
                    dCalcTimeDiff = objexppacketTindication.dStartTime - objexppacketTdetected.dStartTime;
                    if (dCalcTimeDiff <= 0.5)
                        objsubtest1.UpdateTestResult(TestResult.RUN_PASS);
                    else
                        objsubtest1.UpdateTestResult(TestResult.RUN_FAIL);
                    // The description shows the difference and both raw start times, each
                    // formatted in milliseconds.
                    objsubtest1.UpdateTestDesc("BSUT measured Tindication : " + StaticHelpers.FormatTime(dCalcTimeDiff, Units.MILLI) +
                        " Tobjectdetected :  " + StaticHelpers.FormatTime(objexppacketTdetected.dStartTime, Units.MILLI) + " Tidentified : " + StaticHelpers.FormatTime(objexppacketTindication.dStartTime, Units.MILLI));

                    // Links the subtest to the PTx_PID packet's global index and to both start
                    // times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(objsubtest1, objexppacketTindication.GlobalPktIndex, objexppacketTindication.dStartTime, objexppacketTdetected.dStartTime);
                    // Records a measurement named Tindicate with the PTx_PID start time and the
                    // computed difference, tagged MICRO_SEC.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Tindicate", objexppacketTindication.dStartTime.ToString(), dCalcTimeDiff.ToString(), Measurement_Unit.MICRO_SEC, "None"));
                    testobj.AddTest(objsubtest1);
                }
                else
                {
                    // The subtest is still added with Error, so a run that never reached power
                    // transfer shows up in the result.
                    objsubtest1.UpdateTestResult(TestResult.Error);
                    objsubtest1.UpdateTestDesc("Tester could not enter into power transfer phase , verify the setup and re-run.");
                    testobj.AddTest(objsubtest1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Builds the single-entry status list that waitforvalidMsgs watches: one PTx_PID element
        /// at position 1, with the operator texts for received and not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgList = new List<StatusMessageElement>();
            StatusMessageElement pIDstatus = new StatusMessageElement(MsgType.PTx_PID, false, 1);
            pIDstatus.strReceivedExpData = "Tester Identified the device wich is on BSUT.";
            pIDstatus.strNotreceivedExpData = "Tester not yet identified any device on BSUT.";
            msgList.Add(pIDstatus);
            // The count 1 matches the number of elements added to msgList.
            return new StatusMessage(msgList, 1);
        }
    }
    /// <summary>
    /// Test case for scenario 35. It checks that the BSUT reaches power transfer and regulates to
    /// 4.2, and it reports power transfer as active once the phase is found.
    /// </summary>
    public class TD_5_4_5_Test_27 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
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
        public TD_5_4_5_Test_27()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Same sequence as TD_5_4_4_Test_26.ExecuteTestcase, with scenario 35 and a
        /// Signal_Strength wait list.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.Start_Service(testCase.TestId);
                ObjComm.StartTestCase(35, 1, CoilType.PTx_TPR_1A);
                ObjComm.Pol_UserInteractions(TestAction.USER_VERIFY, CoilType.PTx_TPR_1A);
                ObjComm.Pol_UserInteractions(TestAction.USER_CONNECT, CoilType.PTx_TPR_1A);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, 0, AddStatusMsgs());
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
                ObjComm.Stop_Service(testCase.TestId);
            }
            return retVal;
        }
        /// <summary>
        /// Same flow as TD_5_4_4_Test_26.ValidateTest; only the subtests made in ValidateSubtest1
        /// differ.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                QITestResult testobj = testCase.TestResultObject;
                if (qIvalidationhelpers.Count > 0)
                {
                    if (testobj.TestResult == TestResult.NOT_RUN)
                    {
                        testobj.TestResult = TestResult.SKIPPED;
                    }
                    else
                    {
                        ValidateSubtest1(testobj);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Produces up to two subtests from one phase lookup. Subtest 2 passes as soon as the power
        /// transfer entry is found, and subtest 1 depends on ValidateBSUT_PTC.
        /// </summary>
        public bool ValidateSubtest1(QITestResult testobj)
        {
            bool retVal = false;
            try
            {

                QITestResult objsubtest1 = new QITestResult("5.4.5: Establish_Communication_with_BSUT_and_Regulate_Vr(4.2V)", 1);
                QITestResult objsubtest2 = new QITestResult("5.4.5: Verify Power transfer or charging indication is active while TPR_1A is regulating ", 2);
                // Same lookup as in TD_5_4_4_Test_26: ENTER_POWER_TRANSFER_PHASE from position 0,
                // with 5 passed as given.
                QIPhaseControl controls = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.ENTER_POWER_TRANSFER_PHASE, 0, 5);
                if (controls != null)
                {
                    // Reaching ENTER_POWER_TRANSFER_PHASE is the whole pass condition for subtest
                    // 2; its description is set with -1 as the second argument.
                    objsubtest2.UpdateTestResult(TestResult.RUN_PASS);
                    objsubtest2.UpdateTestDesc("Power transfer phase is active", -1);
                    // Subtest 1 is passed into ValidateBSUT_PTC together with the full phase list,
                    // the target 4.2, and 2 and false as given. The helper's bool return then
                    // picks RUN_PASS or RUN_FAIL here.
                    if (ObjComm.objhelper.ValidateBSUT_PTC(objsubtest1, qIvalidationhelpers[0].QIPhaseControl, 4.2, 2, false))
                    {
                        objsubtest1.UpdateTestResult(TestResult.RUN_PASS);
                        testobj.AddTest(objsubtest1);

                    }
                    else
                    {
                        objsubtest1.UpdateTestResult(TestResult.RUN_FAIL);
                        testobj.AddTest(objsubtest1);

                    }
                    // Subtest 2 is added after subtest 1 on both paths of the check, so the result
                    // lists them in order 1, 2.
                    testobj.AddTest(objsubtest2);
                }
                else
                {
                    // Without power transfer, only subtest 1 is reported, and subtest 2 is never
                    // added.
                    objsubtest1.UpdateTestResult(TestResult.Error);
                    objsubtest1.UpdateTestDesc("Tester could not enter into power transfer phase,Verify the setup and re-run.");
                    testobj.AddTest(objsubtest1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Waits on a Signal_Strength element rather than PTx_PID; its received text tells the
        /// operator that charging is being monitored.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgList = new List<StatusMessageElement>();
            StatusMessageElement Chargingstatus = new StatusMessageElement(MsgType.Signal_Strength, false, 1);
            Chargingstatus.strReceivedExpData = "Tester established Communication with BSUT, Monitor Charging in progress";
            Chargingstatus.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgList.Add(Chargingstatus);
            return new StatusMessage(msgList, 1);
        }
    }

    /// <summary>
    /// Test case for scenario 36. After power transfer starts, the tester sends an End Power
    /// Transfer packet, and the time from that packet's end to the BSUT's power termination packet,
    /// Tcomplete, must be at most 3.
    /// </summary>
    public class TD_5_4_6_Test_28 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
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
        public TD_5_4_6_Test_28()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Same sequence as the other classes, with scenario 36 and a two-element wait list.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.Start_Service(testCase.TestId);
                ObjComm.StartTestCase(36, 1, CoilType.PTx_TPR_1A);
                ObjComm.Pol_UserInteractions(TestAction.USER_VERIFY, CoilType.PTx_TPR_1A);
                ObjComm.Pol_UserInteractions(TestAction.USER_CONNECT, CoilType.PTx_TPR_1A);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, 0, AddStatusMsgs());
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
                ObjComm.Stop_Service(testCase.TestId);
            }
            return retVal;
        }
        /// <summary>
        /// Reads TestResultObject only after the Count check, but reaches the same outcomes as
        /// TD_5_4_4_Test_26.ValidateTest.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testobj = testCase.TestResultObject;
                    if (testobj.TestResult == TestResult.NOT_RUN)
                    {
                        testobj.TestResult = TestResult.SKIPPED;
                    }
                    else
                    {
                        ValidateSubtest1(testobj);
                    }
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Produces three subtests: regulation (1), the End Power Transfer packet (2) and Tcomplete
        /// (3). Subtests 2 and 3 depend on the ENTER_END_PWR_TRANSFER packet found in the power
        /// transfer entry.
        /// </summary>
        public bool ValidateSubtest1(QITestResult testobj)
        {
            bool retVal = false;
            try
            {

                QITestResult objsubtest1 = new QITestResult("5.4.6: Establish_Communication_with_BSUT_and_Regulate_Vr(4.2V)", 1);
                QITestResult objsubtest2 = new QITestResult("5.4.6: Transmitting End Power Transfer Packet with End Power Transfer Code ", 2);
                QITestResult objsubtest3 = new QITestResult("5.4.6: Verify Tcomplete after sending End Power Transfer Packet", 3);
                QIMsg objexppacketBPP = null;
                QIMsg objexppacketTcomplete = null;
                double dCalcTimeDiff = -1;

                QIPhaseControl controls = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.ENTER_POWER_TRANSFER_PHASE, 0, 5);
                if (controls != null)
                {
                    // The End Power Transfer packet is taken from the power transfer phase found
                    // above, and its stop time starts the Tcomplete interval.
                    objexppacketBPP = ObjComm.objhelper.GetExpectedPacketfromPhase(controls, MsgType.ENTER_END_PWR_TRANSFER, 1);
                    // Searches for WAIT_POWER_TERMINATION_PHASE from the power transfer index
                    // using the three-argument call. A null result is handled at subtest 3 rather
                    // than here.
                    controls = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.WAIT_POWER_TERMINATION_PHASE, controls.index);

                    // The last argument is 1 here and 2 in TD_5_4_7_Test_29, each passed as given.
                    ObjComm.objhelper.VerifyEndPowerTransferPacket(objsubtest2, objexppacketBPP, 1);
                    // Unlike TD_5_4_5_Test_27, a false return marks subtest 1 as Error, not
                    // RUN_FAIL.
                    if (ObjComm.objhelper.ValidateBSUT_PTC(objsubtest1, qIvalidationhelpers[0].QIPhaseControl, 4.2, 2, false))
                        objsubtest1.UpdateTestResult(TestResult.RUN_PASS);
                    else
                        objsubtest1.UpdateTestResult(TestResult.Error);
                    testobj.AddTest(objsubtest1);

                    testobj.AddTest(objsubtest2);
                    //start of subtest 3
                    if (controls != null)
                    {
                        // Takes the POWER_TERMINATION packet from the termination phase found
                        // above; its start time ends the interval.
                        objexppacketTcomplete = ObjComm.objhelper.GetExpectedPacketfromPhase(controls, MsgType.POWER_TERMINATION, 1);
                        // For example, a BPP stop at 10.0 and a termination start at 12.4 give
                        // 2.4, within 3, so RUN_PASS; a start at 13.2 gives 3.2 and RUN_FAIL.
                        dCalcTimeDiff = objexppacketTcomplete.dStartTime - objexppacketBPP.dStopTime;
                        if (dCalcTimeDiff <= 3)
                            objsubtest3.UpdateTestResult(TestResult.RUN_PASS);
                        else
                            objsubtest3.UpdateTestResult(TestResult.RUN_FAIL);
                        // The limit text states 3 s, while the measured difference is printed in
                        // milliseconds.
                        objsubtest3.UpdateTestDesc("BSUT measured Tcomplete : " + StaticHelpers.FormatTime(dCalcTimeDiff, Units.MILLI) + " , Limit [tcomplete<3S]");
                        // The arguments are the BPP packet index, the termination start time and
                        // the BPP stop time, in that order.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(objsubtest3, objexppacketBPP.GlobalPktIndex, objexppacketTcomplete.dStartTime, objexppacketBPP.dStopTime);
                        // Stored under the name Tcomplete with the termination start time and the
                        // difference.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Tcomplete", objexppacketTcomplete.dStartTime.ToString(), dCalcTimeDiff.ToString(), Measurement_Unit.MICRO_SEC, "None"));
                    }
                    else
                    {
                        // Reached when no WAIT_POWER_TERMINATION_PHASE follows power transfer;
                        // subtest 3 is still added below with Error.
                        objsubtest3.UpdateTestResult(TestResult.Error);
                        objsubtest3.UpdateTestDesc("BSUT could not terminate Power after END power transfer Packet");
                    }
                    testobj.AddTest(objsubtest3);
                }
                else
                {
                    objsubtest1.UpdateTestResult(TestResult.Error);
                    objsubtest1.UpdateTestDesc("Tester could not enter into power transfer phase , verify the setup and re-run.");
                    testobj.AddTest(objsubtest1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Two elements in order: Signal_Strength at position 1 and ENTER_END_PWR_TRANSFER at
        /// position 2. The wait therefore covers both link setup and the End Power Transfer packet,
        /// and the count 2 matches the list.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgList = new List<StatusMessageElement>();
            StatusMessageElement Chargingstatus = new StatusMessageElement(MsgType.Signal_Strength, false, 1);
            Chargingstatus.strReceivedExpData = "Tester established Communication with BSUT.";
            Chargingstatus.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgList.Add(Chargingstatus);
            StatusMessageElement endpowerstatus = new StatusMessageElement(MsgType.ENTER_END_PWR_TRANSFER, false, 2);
            endpowerstatus.strReceivedExpData = "Tester sent End Power Transfer Packet.";
            endpowerstatus.strNotreceivedExpData = "Tester not yet sent End Power Transfer Packet, please adjust the coil!";
            msgList.Add(endpowerstatus);
            return new StatusMessage(msgList, 2);
        }
    }

    /// <summary>
    /// Test case for scenario 37. It follows the same steps as TD_5_4_6_Test_28 but times Tfault,
    /// from the end of the End Power Transfer packet to the power termination packet, against the
    /// same limit of 3.
    /// </summary>
    public class TD_5_4_7_Test_29 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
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
        public TD_5_4_7_Test_29()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Same sequence as the other classes, with scenario 37 and a two-element wait list.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.Start_Service(testCase.TestId);
                ObjComm.StartTestCase(37, 1, CoilType.PTx_TPR_1A);
                ObjComm.Pol_UserInteractions(TestAction.USER_VERIFY, CoilType.PTx_TPR_1A);
                ObjComm.Pol_UserInteractions(TestAction.USER_CONNECT, CoilType.PTx_TPR_1A);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, 0, AddStatusMsgs());
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
                ObjComm.Stop_Service(testCase.TestId);
            }
            return retVal;
        }
        /// <summary>
        /// Same outcomes as TD_5_4_6_Test_28.ValidateTest.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testobj = testCase.TestResultObject;
                    if (testobj.TestResult == TestResult.NOT_RUN)
                    {
                        testobj.TestResult = TestResult.SKIPPED;
                    }
                    else
                    {
                        ValidateSubtest1(testobj);
                    }
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Same three-subtest structure as TD_5_4_6_Test_28, with subtest 3 reporting Tfault.
        /// </summary>
        public bool ValidateSubtest1(QITestResult testobj)
        {
            bool retVal = false;
            try
            {
                QITestResult objsubtest1 = new QITestResult("5.4.7.4: Establish_Communication_with_BSUT_and_Regulate_Vr(4.2V)", 1);
                QITestResult objsubtest2 = new QITestResult("5.4.7.4: Transmitting End Power Transfer Packet with End Power Transfer Code 0x02", 2);
                QITestResult objsubtest3 = new QITestResult("5.4.7.4: Verify Tfault after sending End Power Transfer Packet", 3);
                QIMsg objexppacketBPP = null;
                QIMsg objexppacketTfault = null;
                double dCalcTimeDiff = -1;
                QIPhaseControl controls = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.ENTER_POWER_TRANSFER_PHASE, 0, 5);
                if (controls != null)
                {
                    objexppacketBPP = ObjComm.objhelper.GetExpectedPacketfromPhase(controls, MsgType.ENTER_END_PWR_TRANSFER, 1);
                    // Looks the packet up a second time instead of reusing objexppacketBPP; both
                    // calls use the same phase and arguments. The verifier's last argument is 2.
                    ObjComm.objhelper.VerifyEndPowerTransferPacket(objsubtest2, ObjComm.objhelper.GetExpectedPacketfromPhase(controls, MsgType.ENTER_END_PWR_TRANSFER, 1), 2);

                    // Reassigns controls only after both packet lookups, so they still search the
                    // power transfer phase.
                    controls = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.WAIT_POWER_TERMINATION_PHASE, controls.index);
                    // As in TD_5_4_6_Test_28, a false return marks subtest 1 as Error.
                    if (ObjComm.objhelper.ValidateBSUT_PTC(objsubtest1, qIvalidationhelpers[0].QIPhaseControl, 4.2, 2, false))
                        objsubtest1.UpdateTestResult(TestResult.RUN_PASS);
                    else
                        objsubtest1.UpdateTestResult(TestResult.Error);
                    testobj.AddTest(objsubtest1);

                    testobj.AddTest(objsubtest2);
                    //start of subtest 3
                    if (controls != null)
                    {
                        // Takes the POWER_TERMINATION packet from the termination phase; its start
                        // time ends the Tfault interval.
                        objexppacketTfault = ObjComm.objhelper.GetExpectedPacketfromPhase(controls, MsgType.POWER_TERMINATION, 1);
                        // For example, a BPP stop at 5.0 and a termination start at 7.1 give 2.1,
                        // within 3, so RUN_PASS.
                        dCalcTimeDiff = objexppacketTfault.dStartTime - objexppacketBPP.dStopTime;
                        if (dCalcTimeDiff <= 3)
                            objsubtest3.UpdateTestResult(TestResult.RUN_PASS);
                        else
                            objsubtest3.UpdateTestResult(TestResult.RUN_FAIL);
                        // The description shows the difference, the termination start time and the
                        // BPP stop time, all in milliseconds.
                        objsubtest3.UpdateTestDesc(" BSUT measured Tfault  : " + StaticHelpers.FormatTime(dCalcTimeDiff, Units.MILLI) + " TObjectremoved(start) :  " + StaticHelpers.FormatTime(objexppacketTfault.dStartTime, Units.MILLI) + " Tendpowertransfer(stop) : " + StaticHelpers.FormatTime(objexppacketBPP.dStopTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(objsubtest3, objexppacketBPP.GlobalPktIndex, objexppacketTfault.dStartTime, objexppacketBPP.dStopTime);
                        // Stored under the name Tfault with the termination start time and the
                        // difference.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Tfault", objexppacketTfault.dStartTime.ToString(), dCalcTimeDiff.ToString(), Measurement_Unit.MICRO_SEC, "None"));
                    }
                    else
                    {
                        objsubtest3.UpdateTestResult(TestResult.Error);
                        objsubtest3.UpdateTestDesc("BSUT could not terminate Power after END power transfer Packet");
                    }
                    testobj.AddTest(objsubtest3);
                }
                else
                {
                    objsubtest1.UpdateTestResult(TestResult.Error);
                    objsubtest1.UpdateTestDesc("Tester could not enter into power transfer phase , verify the setup and re-run.");
                    testobj.AddTest(objsubtest1);
                }
            }
            catch (Exception ex)
            {
                // This handler logs the fixed label 5.4.7 rather than testCase.TestId.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "5.4.7: ValidateTest()" + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Builds the same two-element list as TD_5_4_6_Test_28, so the wait tracks link setup and
        /// then the End Power Transfer packet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgList = new List<StatusMessageElement>();
            StatusMessageElement Chargingstatus = new StatusMessageElement(MsgType.Signal_Strength, false, 1);
            Chargingstatus.strReceivedExpData = "Tester established Communication with BSUT.";
            Chargingstatus.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgList.Add(Chargingstatus);
            StatusMessageElement endpowerstatus = new StatusMessageElement(MsgType.ENTER_END_PWR_TRANSFER, false, 2);
            endpowerstatus.strReceivedExpData = "Tester sent End Power Transfer Packet.";
            endpowerstatus.strNotreceivedExpData = "Tester not yet sent End Power Transfer Packet, please adjust the coil!";
            msgList.Add(endpowerstatus);
            return new StatusMessage(msgList, 2);
        }
    }

}
