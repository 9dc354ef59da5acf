/*
 * Implements four compliance test cases that all follow one two-step cycle. ExecuteTestcase runs a
 * fixed script on the tester object: start the service, start the test case on the TPR_1A coil,
 * prompt the operator to remove and re-place the receiver, wait for messages, and stop the
 * service. It stores the captured messages as a QIvalidationhelper. ValidateTest then checks that
 * a capture exists and passes the test's result object to ValidateSubtest1, which finds phases and
 * packets in the capture and records numbered sub-results. testCase must be set before either
 * method runs, and ExecuteTestcase must run before ValidateTest.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
   
    /// <summary>
    /// Checks that the base station keeps a power transfer going with a TPR_1A receiver. A ping
    /// phase must be found in the capture. If it is, regulation to 4.2 V is rated and the transfer
    /// is reported as active.
    /// </summary>
    public class TD_5_3_2_Transfer_In_Progress : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one QIvalidationhelper per execution. Validation reads only element 0, so a second
        /// ExecuteTestcase on the same instance adds an entry that validation does not read.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Creates an empty capture list, so calling ValidateTest before ExecuteTestcase sees Count
        /// 0 and reports NA instead of indexing an empty list.
        /// </summary>
        public TD_5_3_2_Transfer_In_Progress()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Does nothing unless the test is selected, in which case ValidateTest later reports NA.
        /// Returns false in every path, so the outcome has to be read from the result object after
        /// validation.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the tester in the QI_RESONANT_5W mode under this test's id, and
                // Stop_Service below uses the same id.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)TESTERMODE.QI_RESONANT_5W);
                ObjComm.StartTestCase_V_1_3((int)TESTID.CTID_5_2_2_Transfer_In_Progress, CoilType.TPR_1A, SectionID.SectionID_5, false, true, null, false);
                // The remove and re-place prompts come before the wait, so the recorded messages
                // cover the receiver being placed 1 mm from the transmitter.
                ObjComm.Pol_UserInteractions(TestAction.RemoveTPR_1A, CoilType.TPR_1A, true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceTPR_1A_1mmfromTx, CoilType.TPR_1A, true);
                // Blocks until waitforvalidMsgs returns; the messages read next are whatever
                // Getupdatedmsgs holds at that point.
                ObjComm.waitforvalidMsgs(10, 180);
                // Tags the capture with its subtest kind and coil, and validation later reads its
                // phase sequence through QIPhaseControl.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Transfer_In_Progress, CoilType.TPR_1A));
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            return result;
        }

        /// <summary>
        /// Picks full validation or an NA verdict depending on whether any capture exists.
        /// Exceptions from either branch are logged and swallowed, leaving the result object with
        /// whatever was written before the throw. Always returns false.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            try
            {
                QITestResult testResult = testCase.TestResultObject;
                if (qIvalidationhelpers.Count > 0)
                    ValidateSubtest1(testResult);
                else
                {
                    // An empty capture marks the whole test NA on its own result object, and no
                    // sub-results are added.
                    testResult.UpdateTestResult(TestResult.NA);
                    testResult.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "5.4.5: ValidateTest()" + ex);
            }
            return result;
        }

        /// <summary>
        /// Builds two numbered sub-results; the ping phase search, called with argument 5, decides
        /// the path. When a ping phase is found, both sub-results are added and the second is
        /// always Logo. When none is found, only the first is added, marked FAIL.
        /// </summary>
        public bool ValidateSubtest1(QITestResult testobj)
        {
            bool result = false;
            try
            {
                QITestResult result1 = new QITestResult("5.4.5.4(1): Establish_Communication_with_BSUT_and_Regulate_Vr(4.2V)", 1);
                QITestResult result2 = new QITestResult("5.4.5.4(2): Verify Power transfer or charging indication is active while TPR_1A is regulating ", 2);
                QIPhaseControl ptphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Ping_Phase, 5);
                if (ptphase != null)
                {
                    result2.UpdateTestResult(TestResult.Logo);
                    result2.UpdateTestDesc("Power transfer phase is active");
                    // ValidateBSUT_PTC is passed the whole phase list rather than ptphase, with a
                    // 4.2 V target, and its boolean alone sets result1's verdict.
                    if (ObjComm.objhelper.ValidateBSUT_PTC(result1, qIvalidationhelpers[0].QIPhaseControl,4.2, Units.VOLTS))
                    {
                        result1.UpdateTestResult(TestResult.Logo);
                        testobj.AddTest(result1, true);
                    }
                    else 
                    {
                        result1.UpdateTestResult(TestResult.FAIL);
                        testobj.AddTest(result1, true);
                    }
                    // result2 is added after result1, so the sub-results keep their numbered
                    // order.
                    testobj.AddTest(result2, true);
                }
                else
                {
                    result1.UpdateTestResult(TestResult.FAIL);
                    result1.UpdateTestDesc("Tester could not enter into power transfer phase,Verify the setup and re-run.");
                    testobj.AddTest(result1, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "5.4.5: ValidateTest()" + ex);
            }
            return result;
        }
    }
    /// <summary>
    /// Checks that the base station stops power after the receiver's End Power Transfer packet. It
    /// confirms 4.2 V regulation, verifies the packet, and times the gap from the end of that
    /// packet to the next Stable FOD packet in the following RTxPwrLossPhase.
    /// </summary>
    public class TD_5_3_4_Transfer_Complete : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_5_3_4_Transfer_Complete()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Runs the same scripted capture as the other cases; only the TESTID given to
        /// StartTestCase_V_1_3 and the subtest kind attached to the capture differ.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)TESTERMODE.QI_RESONANT_5W);
                ObjComm.StartTestCase_V_1_3((int)TESTID.CTID_5_2_4_Constant_power_5W, CoilType.TPR_1A, SectionID.SectionID_5, false, true, null, false);
                ObjComm.Pol_UserInteractions(TestAction.RemoveTPR_1A, CoilType.TPR_1A, true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceTPR_1A_1mmfromTx, CoilType.TPR_1A, true);
                ObjComm.waitforvalidMsgs(10, 180);
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Transfer_Complete, CoilType.TPR_1A));
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testResult = testCase.TestResultObject;
                    ValidateSubtest1(testResult);
                }
                else
                {
                    // An empty capture marks the whole test NA on its own result object, with no
                    // sub-results added.
                    testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + " ValidateTest()" + ex);
            }
            return result;
        }

        /// <summary>
        /// Adds sub-results 1, 2 and 3 in that order once a ping phase is found. If none is found,
        /// only subtest1 is added, as NA. Exceptions are logged, and the method returns false in
        /// every path.
        /// </summary>
        public bool ValidateSubtest1(QITestResult testobj)
        {
            bool result = false;
            try
            {
                QITestResult subtest1 = new QITestResult("TD_5_3_4 (1.a): Establish_Communication_with_BSUT_and_Regulate_Vr(4.2V)", 1);
                QITestResult subtest2 = new QITestResult("TD_5_3_4 (1.b): Transmitting End Power Transfer Packet with End Power Transfer Code ", 2);
                QITestResult subtest3 = new QITestResult("TD_5_3_4 (2): Verify Tcomplete after sending End Power Transfer Packet", 3);
                QIMsg firstpt = null;
                // A null result means no matching phase, and the whole check then reduces to a
                // single NA sub-result.
                QIPhaseControl ptphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Ping_Phase, 5);
                if (ptphase != null)
                {
                    // Takes the first End Power packet inside the ping phase found above; its stop
                    // time is the start point of the Tcomplete measurement.
                    firstpt = ObjComm.objhelper.GetExpectedPacketfromPhase(ptphase, MsgType.EndPowerPkt, 1);
                    // ptphase is reused for a search for RTxPwrLossPhase that passes the ping
                    // phase's index. From here, null means that phase was not found.
                    ptphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.RTxPwrLossPhase, ptphase.index);
                    // Records the packet check in subtest2 with argument 1, while TD_5_3_5 passes
                    // 2 for the same call.
                    ObjComm.objhelper.VerifyEndPowerTransferPacket(subtest2,firstpt, 1);

                    if (ObjComm.objhelper.ValidateBSUT_PTC(subtest1, qIvalidationhelpers[0].QIPhaseControl, 4.2, Units.VOLTS))
                        subtest1.UpdateTestResult(TestResult.Logo);
                    else
                        subtest1.UpdateTestResult(TestResult.FAIL);

                    testobj.AddTest(subtest1, true);
                    testobj.AddTest(subtest2, true);
                    // subtest3 is judged only inside this block. When no power-loss phase is
                    // found, it fails with a message instead of a time.
                    if (ptphase != null)
                    {
                        QIMsg stablefod = ObjComm.objhelper.GetExpectedPacketfromPhase(ptphase, MsgType.Stable_FOD_Packet, 1);
                        // Tcomplete is the Stable FOD packet's start minus the End Power packet's
                        // stop. For example, 12.5 minus 10.2 gives 2.3, which is Logo, while 13.4
                        // minus 10.2 gives 3.2, which is FAIL. Exactly 3 passes.
                        double tdiff = stablefod.dStartTime - firstpt.dStopTime; ;
                        if (tdiff <= 3)
                            subtest3.UpdateTestResult(TestResult.Logo);
                        else
                            subtest3.UpdateTestResult(TestResult.FAIL);
                        // The measured time is written into the description whatever the verdict.
                        subtest3.UpdateTestDesc("BSUT measured Tcomplete : " + StaticHelpers.FormatTime(tdiff, Units.SECONDS)+ " , Limit [tcomplete<3S]");
                    }
                    else
                    {
                        subtest3.UpdateTestResult(TestResult.FAIL);
                        subtest3.UpdateTestDesc("BSUT could not terminate Power after END power transfer Packet");
                    }
                    testobj.AddTest(subtest3, true);
                }
                else
                {
                    // A missing ping phase gives NA here rather than FAIL as in TD_5_3_2, and
                    // subtests 2 and 3 are not added.
                    subtest1.UpdateTestResult(TestResult.NA);
                    subtest1.UpdateTestDesc("Tester could not enter into power transfer phase , verify the setup and re-run.");
                    testobj.AddTest(subtest1, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "ValidateTest()" + ex);
            }
            return result;
        }
    }
    /// <summary>
    /// Same structure as TD_5_3_4, but the End Power Transfer packet is verified with argument 2
    /// and the gap to the next Stable FOD packet is reported as Tfault together with both endpoint
    /// times.
    /// </summary>
    public class TD_5_3_5_Fault : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_5_3_5_Fault()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Same capture script as the other cases, using the fault TESTID and subtest kind.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)TESTERMODE.QI_RESONANT_5W);
                ObjComm.StartTestCase_V_1_3((int)TESTID.CTID_5_2_5_Fault, CoilType.TPR_1A, SectionID.SectionID_5, false, true, null, false);
                ObjComm.Pol_UserInteractions(TestAction.RemoveTPR_1A, CoilType.TPR_1A, true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceTPR_1A_1mmfromTx, CoilType.TPR_1A, true);
                ObjComm.waitforvalidMsgs(10, 180);
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Fault, CoilType.TPR_1A));
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            return result;
        }
        public bool ValidateTest()
        {
            bool result = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testResult = testCase.TestResultObject;
                    ValidateSubtest1(testResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + " ValidateTest()" + ex);
            }
            return result;
        }
        /// <summary>
        /// Adds sub-results 1, 2 and 3 in order when a ping phase is found; otherwise only subtest1
        /// is added, marked NA.
        /// </summary>
        public bool ValidateSubtest1(QITestResult testobj)
        {
            bool result = false;
            try
            {
                QITestResult subtest1 = new QITestResult("TD_5_3_5 (1.a): Establish_Communication_with_BSUT_and_Regulate_Vr(4.2V)", 1);
                QITestResult subtest2 = new QITestResult("TD_5_3_5 (1.b): Transmitting End Power Transfer Packet with End Power Transfer Code 0x02", 2);
                QITestResult subtest3 = new QITestResult("TD_5_3_5 (2): Verify Tfault after sending End Power Transfer Packet", 3);
                QIMsg firstpt = null;
                QIPhaseControl ptphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Ping_Phase, 5);
                if (ptphase != null)
                {
                    firstpt = ObjComm.objhelper.GetExpectedPacketfromPhase(ptphase, MsgType.EndPowerPkt, 1);
                    // Verifies the same first End Power packet that firstpt holds, with argument
                    // 2. This happens before ptphase is replaced by the power-loss search, whereas
                    // TD_5_3_4 does the search first.
                    ObjComm.objhelper.VerifyEndPowerTransferPacket(subtest2, ObjComm.objhelper.GetExpectedPacketfromPhase(ptphase, MsgType.EndPowerPkt, 1), 2);
                    ptphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.RTxPwrLossPhase, ptphase.index);
                    if (ObjComm.objhelper.ValidateBSUT_PTC(subtest1, qIvalidationhelpers[0].QIPhaseControl, 4.2, Units.VOLTS))
                        subtest1.UpdateTestResult(TestResult.Logo);
                    else
                        subtest1.UpdateTestResult(TestResult.FAIL);
                    testobj.AddTest(subtest1, true);
                    testobj.AddTest(subtest2, true);
                    if (ptphase != null)
                    {
                        QIMsg Removed = ObjComm.objhelper.GetExpectedPacketfromPhase(ptphase, MsgType.Stable_FOD_Packet, 1);
                        // Tfault follows the same rule as Tcomplete: the Stable FOD packet's start
                        // minus the End Power packet's stop, passing at 3 or less. For example,
                        // 15.0 minus 12.4 gives 2.6, which is Logo.
                        double tdiff = Removed.dStartTime - firstpt.dStopTime;
                        if (tdiff <= 3)
                            subtest3.UpdateTestResult(TestResult.Logo);
                        else
                            subtest3.UpdateTestResult(TestResult.FAIL);
                        // Reports both endpoint times along with the difference, so a failing run
                        // shows which side of the interval moved.
                        subtest3.UpdateTestDesc(" BSUT measured Tfault  : " + StaticHelpers.FormatTime(tdiff, Units.SECONDS) +" TObjectremoved(start) :  "+StaticHelpers.FormatTime(Removed.dStartTime, Units.SECONDS)+" Tendpowertransfer(stop) : "+ StaticHelpers.FormatTime(firstpt.dStopTime, Units.SECONDS));
                    }
                    else
                    {
                        subtest3.UpdateTestResult(TestResult.FAIL);
                        subtest3.UpdateTestDesc("BSUT could not terminate Power after END power transfer Packet");
                    }
                    testobj.AddTest(subtest3, true);
                }
                else
                {
                    subtest1.UpdateTestResult(TestResult.NA);
                    subtest1.UpdateTestDesc("Tester could not enter into power transfer phase , verify the setup and re-run.");
                    testobj.AddTest(subtest1, true);

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + " ValidateTest()" + ex);
            }
            return result;
        }

    }
    /// <summary>
    /// Runs a TPR_1A capture with a shorter wait. It then combines an automatic 4.2 V regulation
    /// check with the operator's PASS or FAIL answer about the base station's charging indication.
    /// </summary>
    public class TD_5_3_6_Multiple_Devices : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_5_3_6_Multiple_Devices()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)TESTERMODE.QI_RESONANT_5W);
                ObjComm.StartTestCase_V_1_3((int)TESTID.CTID_5_2_6_Multiple_Devices, CoilType.TPR_1A, SectionID.SectionID_5, false, true, null, false);
                ObjComm.Pol_UserInteractions(TestAction.RemoveTPR_1A, CoilType.TPR_1A, true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceTPR_1A_1mmfromTx, CoilType.TPR_1A, true);
                // Waits with 120 rather than the 180 used by the other three cases.
                ObjComm.waitforvalidMsgs(10, 120);
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Multiple_Devices, CoilType.TPR_1A));
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testResult = testCase.TestResultObject;
                    ValidateSubtest1(testResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + " ValidateTest()" + ex);
            }
            return result;
        }

        public bool ValidateSubtest1(QITestResult testobj)
        {
            bool result = false;
            try
            {
                QITestResult subtest1 = new QITestResult("TD_5_3_6 :  Establish_Communication_with_BSUT_and_Regulate_Vr(4.2V) with TPR_1A (first)", 1);
                QITestResult subtest2 = new QITestResult("TD_5_3_6 :  Establish_Communication_with_BSUT_and_Regulate_Vr(4.2V) with TPR_1A (second)", 2);
                QITestResult subtest3 = new QITestResult("TD_5_3_6 :  Verify charging in progress indication from BSUT", 3);
                // Passes 15 rather than 5 to the ping phase search, and the branch below depends
                // only on whether a phase is found.
                QIPhaseControl ptphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Ping_Phase,15);
                if (ptphase != null)
                {
                    ptphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.FrstPing_compltd, ptphase.index);


                    // As in the other cases, ValidateBSUT_PTC is given the whole phase list and
                    // its boolean alone sets subtest1's verdict.
                    if (ObjComm.objhelper.ValidateBSUT_PTC(subtest1, qIvalidationhelpers[0].QIPhaseControl, 4.2, Units.VOLTS))
                        subtest1.UpdateTestResult(TestResult.Logo);
                    else
                        subtest1.UpdateTestResult(TestResult.FAIL);
                    testobj.AddTest(subtest1, true);

                    // Blocks on a dialog offering PASS and FAIL, and the chosen text comes back in
                    // SelectedComboBoxValue.
                    WebUIMessageReply reply = FWAppObj.FWHost.ShowMessage("Verify charging in progress indication from BSUT, then confirm fail / pass.", null, FWAppObj.FWHost.AppDisplayName, new List<string>() { "PASS", "FAIL" });
                    // Enum.TryParse matches the reply text against TestResult member names. On a
                    // failed parse, the out value is the enum's default, which is then stored as
                    // subtest3's verdict.
                    TestResult.TryParse(reply.SelectedComboBoxValue, out TestResult testResult);
                    subtest3.TestResult = testResult;

                    // The description depends only on whether the stored value equals Logo. Any
                    // other value, including the default from a failed parse, gives the
                    // not-observed text.
                    if (subtest3.TestResult == TestResult.Logo)
                        subtest3.UpdateTestDesc("Charging indication is observed");
                    else
                        subtest3.UpdateTestDesc("Charging indication is not observed");

                    // Only subtests 1 and 3 are added on this path, in that order.
                    testobj.AddTest(subtest3, true);
                }
                else
                {
                    // A missing ping phase gives a single NA sub-result, and the operator is not
                    // asked about the charging indication.
                    subtest1.UpdateTestResult(TestResult.NA);
                    subtest1.UpdateTestDesc("Tester could not enter into power transfer phase , verify the setup and re-run.");
                    testobj.AddTest(subtest1, true);

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + " ValidateTest()" + ex);
            }
            return result;
        }
    }
}
