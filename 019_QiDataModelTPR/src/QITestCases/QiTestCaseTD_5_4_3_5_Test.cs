/*
 * Runs two EPP-only test cases on a Qi tester. Each drives a live session in ExecuteTestcase, then
 * grades the captured messages in ValidateTest. ExecuteTestcase selects and configures a coil,
 * forces RP mode 4 and sets static tester flags. It then walks the operator through placing the
 * coil and waits until the status messages from AddStatusMsgs appear or a three-minute limit
 * passes. It stores the captured messages as one QIvalidationhelper in qIvalidationhelpers.
 * ValidateTest later reads the first entry of that list and hands it to ValidateSubtest, which
 * finds phases and packets in it and adds numbered child results to the test case's result object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QiDataResultsModel;
using AppFrameWork;
using QiDataModelTPR;
using LordeLix;
using PacketModuleLib;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// First case: an MP3 coil with a 1.5 mm spacer, multi-range received-power offsets chosen from
    /// the potential power, and guaranteed power negotiated from potential power. It checks three
    /// things: a power transfer phase lasting over 60 s, no reply to RP/4 packets, and the
    /// negotiation result.
    /// </summary>
    public class TD_5_4_3_5_Test_MP_TX_FOD_OPERATE_FOD_RESPSUP_TC1a : iTestCase
    {
        #region Properties
        /// <summary>
        /// Wraps testObj. ExecuteTestcase and ValidateTest both read and write its
        /// TestResultObject, so it must be set before either is called.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Tester connection shared with the rest of the program. The constructor fills it from
        /// GetTesterCommCfgObject, and the setter can replace it.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Captured sessions. ExecuteTestcase adds at most one entry per run, and ValidateTest
        /// grades only index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region properties
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        private int iFWmsgCount = 0;
        private List<double> itempvalues = new List<double>();
        #endregion properties

        #region Constructor
        /// <summary>
        /// Starts with an empty capture list, never null, so the Count check in ValidateTest works
        /// even if ExecuteTestcase added nothing.
        /// </summary>
        public TD_5_4_3_5_Test_MP_TX_FOD_OPERATE_FOD_RESPSUP_TC1a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Interface Implementations

        /// <summary>
        /// Returns false on every path. Outcomes travel only through qIvalidationhelpers and
        /// TestResultObject. Nothing happens when the test is selected but the profile is EPP and
        /// m_IsSelected is false; the list then stays empty for ValidateTest.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                if (testCase.TestResultObject.m_IsSelected)
                {
                    //Establish Communitcations

                    ObjComm.Start_Service(testObj.TestId);
                    // The same coil value is used for CoilSelection and StartTestCase, so the
                    // selection and the package setup stay consistent.
                    CoilType objCoil = CoilType.MP3_Coil_1_5;

                    //Select ref cal coil
                    CommonHelper.IsSkip_testCase = false;
                    // Clears state left by an earlier test case before the coil and Q-factor
                    // settings are applied.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(objCoil, true, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(false, 10);

                    //Enable FOD with no load ramp bit in status register
                    QIHelper.isFODWithNoLoadRamp = true;

                    //Force into FRP MODE

                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ForceRPPMode(true, 4);

                    //Package Setup controls
                    ObjComm.StartTestCase(33, 6, objCoil, true);

                    //Provide control to user to place coil
                    m_ObjComm.ShowMessage_Place_and_remove("Place TPR#MP3 Coil along with 1.5mm spacer without FOD on the base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                    // Prompts for removal of the datum coil before placement; the trailing false
                    // is passed only on this call, not in the second class.
                    ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Datum_50mm_Coil_1, false);

                    //Executing the ingress and insersion phase 
                    ObjComm.WaitFor(500);
                    // The offset branch reads CommonHelper.PotentialPowerValue after placement. A
                    // value above 10 (for example 12) sets -45 for all three entries; 10 or less
                    // (for example exactly 10) sets -30. The second list stays all zeros either
                    // way.
                    ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.MP3_Coil_1_5);
                    if (CommonHelper.PotentialPowerValue > 10)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { -45, -45, -45 }, new List<double>() { 0, 0, 0 });
                    else
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { -30, -30, -30 }, new List<double>() { 0, 0, 0 });

                    // The outcome of this negotiation is what ValidateSubtest's third child result
                    // checks in the negotiation phase.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower(true);
                    // Blocks until the two status elements from AddStatusMsgs are met or the
                    // three-minute delay passes, whichever comes first.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Snapshots everything captured so far, tagged with subtest NONE and the
                    // placed coil, for ValidateTest to grade later.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.MP3_Coil_1_5));
                    // Stops the service first, then releases forced RP mode 4. Both happen only on
                    // the selected EPP path.
                    ObjComm.Stop_Service(testCase.TestId);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ForceRPPMode(false, 4);
                }
            }
            else
            {
                //Update test result to NA for EPP WPC1.2
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                // With this PASS in place and an empty capture list, ValidateTest leaves the
                // result alone, because its error branch skips results that are already PASS.
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.");
            }
            return bRetVal;
        }

        /// <summary>
        /// Returns false on every path. The verdict is written into TestResultObject instead.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testcase = testCase.TestResultObject;
                    // An aborted run is reported as NotTested and no child results are added.
                    if (testcase.TestResult == TestResult.Aborted)
                        testcase.TestResult = TestResult.NotTested;
                    else
                        ValidateSubtest(testcase, qIvalidationhelpers[0]);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    // Reached when nothing was captured and the result is not already PASS, for
                    // example when the test was not selected or the wait produced no helper.
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception _ex)
            {
                // Any exception during grading is only logged with the test id. The result keeps
                // whatever state it had when the exception was thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + _ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Builds child results 1 to 3 and attaches each to qITest. Child 1 needs a long power
        /// transfer phase, child 2 needs RP/4 packets with no reply, and child 3 needs a prior
        /// negotiation phase. If child 1 fails, children 2 and 3 are never added.
        /// </summary>
        public bool ValidateSubtest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            QITestResult testcase = new QITestResult("TD_5_4_3_5 : Verify Power Transfer Phase", 1);
            QITestResult testcase2 = new QITestResult("TD_5_4_3_5 : Verify Response of RP/4", 2);
            QITestResult testcase3 = new QITestResult("TD_5_4_3_5 : Verify Guaranteed Power is negotiated to potential power", 3);
            QIPhaseControl power_transfer_phase = null;
            // Takes the first power transfer phase whose first and last message start times are
            // more than 60 s apart. A phase from 5.0 to 70.0 (65 s) is chosen, while one from 5.0
            // to 64.0 (59 s) is skipped.
            foreach (AppFrameWork.QIPhaseControl qIPhaseControl in qIvalidationhelper.QIPhaseControl)
            {
                if (qIPhaseControl.PhaseType == AppFrameWork.Phase_Type.QiPowerTransferPhase)
                {
                    if (qIPhaseControl.qIMsgs.Last().dStartTime - qIPhaseControl.qIMsgs.First().dStartTime > 60)
                    {
                        power_transfer_phase = qIPhaseControl;
                        break;
                    }
                }
            }
            if (power_transfer_phase != null)
            {
                testcase.UpdateTestResult(TestResult.PASS);
                testcase.UpdateTestDesc("BSUT entered into Power Transfer Phase");
                qITest.AddTest(testcase, true);
                // Keeps only received-power packets whose RpPacketNum decodes to 4; other RP
                // packets are ignored.
                List<QIMsg> RPData = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(power_transfer_phase.qIMsgs, MsgType._24_bit_Received_Power);
                List<QIMsg> allRp4DataPackets = new List<QIMsg>();
                foreach (QIMsg msg in RPData)
                {
                    QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.RpPacketNum);
                    if (qIMsgElement != null && qIMsgElement.DecodedVal == 4)
                    {
                        allRp4DataPackets.Add(msg);
                        // Looks for a reply to this RP/4 packet within the phase. The first reply
                        // marks child 2 as Error and ends the loop, so later RP/4 packets are not
                        // examined.
                        QIMsg compliance = ObjComm.objhelper.GetQImessageResponse(power_transfer_phase.qIMsgs, msg, MsgDecodedEnum.C_Auth_Action);
                        if (compliance != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testcase2, compliance.GlobalPktIndex, compliance.dStartTime, compliance.dStopTime);
                            testcase2.UpdateTestResult(TestResult.Error);
                            testcase2.UpdateTestDesc("BUST sent resonce for RP4 data packet at " + StaticHelpers.FormatTime(msg.dStartTime, Units.SECONDS));
                            qITest.AddTest(testcase2, true);
                            break;
                        }
                    }
                }
                // Child 2 passes only if at least one RP/4 packet was seen and none drew a reply.
                // The Error check stops a second AddTest after the loop has already added the
                // failure.
                if (allRp4DataPackets?.Count > 0)
                {
                    if (testcase2.TestResult != TestResult.Error)
                    {
                        testcase2.UpdateTestResult(TestResult.PASS);
                        testcase2.UpdateTestDesc("BSUT didnot sent any response for RP4 data packets.");
                        qITest.AddTest(testcase2, true);
                    }
                }
                else
                {
                    testcase2.UpdateTestResult(TestResult.Error);
                    testcase2.UpdateTestDesc("Tester failed to send RP4 data packets");
                    qITest.AddTest(testcase2, true);
                }
                // Searches back from the chosen power transfer phase's index for the negotiation
                // phase that came before it.
                QIPhaseControl neg_phase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.QiNegotiationPhase, power_transfer_phase.index);
                if (neg_phase != null)
                {
                    // The helper writes the verdict and description into testcase3, which is then
                    // attached as is.
                    ObjComm.objhelper.ValidateGuarenteedPowerNegotiatedtoPotentialPower(testcase3, neg_phase);

                    qITest.AddTest(testcase3, true);
                }
                else
                {
                    testcase3.UpdateTestResult(TestResult.Error);
                    testcase3.UpdateTestDesc("BSUT failed to enter into Negotiataion phase, verify the setup and rerun.");
                    qITest.AddTest(testcase3, true);
                }
            }
            else
            {
                testcase.UpdateTestResult(TestResult.Error);
                testcase.UpdateTestDesc("BSUT failed to stay in Power Transfer Phase for atleast 1 min.");
                qITest.AddTest(testcase, true);
            }
            return bRetVal;
        }
        /// <summary>
        /// Builds the wait condition for waitforvalidMsgs: a Certificate element with order 1 and a
        /// received-power element with order 2, both keyed on C_Auth_Action. The strings are what
        /// the operator sees while each one is pending or received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            StatusMessageElement certificateidrec = new StatusMessageElement(MsgType.Certificate, false, 1, MsgDecodedEnum.C_Auth_Action, null);
            certificateidrec.strReceivedExpData = "Tester established Communication with BSUT.";
            certificateidrec.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessages.Add(certificateidrec);
            StatusMessageElement Rp_packetsent = new StatusMessageElement(MsgType._24_bit_Received_Power, false, 2, MsgDecodedEnum.C_Auth_Action, null);
            Rp_packetsent.strReceivedExpData = "Tester sent RP packet.";
            Rp_packetsent.strNotreceivedExpData = "Tester yet to send RP packet, please adjust the coil";
            statusMessages.Add(Rp_packetsent);
            return new StatusMessage(statusMessages, 2);
        }
        #endregion
    }
    /// <summary>
    /// Second case: a TPR coil with a fixed received-power offset of 15. It checks four things: a
    /// power transfer phase holding the expected C_RPP packet, no reply to RP/4, an EPT packet with
    /// code 11 sent more than 60 s after the first Certificate, and a digital ping within 0.5 s of
    /// that packet.
    /// </summary>
    public class TD_5_4_3_5_Test_MP_TX_FOD_OPERATE_FOD_ENDPOW_TC1 : iTestCase
    {
        #region Properties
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
        #endregion
        #region properties
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        private int iFWmsgCount = 0;
        private List<double> itempvalues = new List<double>();
        #endregion properties

        #region Constructor
        /// <summary>
        /// Same setup as the first case: the shared tester object and an empty, non-null capture
        /// list.
        /// </summary>
        public TD_5_4_3_5_Test_MP_TX_FOD_OPERATE_FOD_ENDPOW_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Interface Implementations

        /// <summary>
        /// Returns false on every path. It follows the first case's flow, but with a different
        /// coil, no user prompt before removal, and a single fixed offset instead of
        /// potential-power-based offsets and negotiation.
        /// </summary>
        public bool ExecuteTestcase()
        {

            bool bRetVal = false;
            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                if (testCase.TestResultObject.m_IsSelected)
                {
                    //Establish Communitcations

                    ObjComm.Start_Service(testObj.TestId);
                    // The TPR coil is used for selection, StartTestCase, placement and the capture
                    // tag alike.
                    CoilType objCoil = CoilType.TPR_Coil_1_5;

                    //Select ref cal coil
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    CommonHelper.IsSkip_testCase = false;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(objCoil, true, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(false, 10);

                    //Enable FOD with no load ramp bit in status register
                    QIHelper.isFODWithNoLoadRamp = true;

                    //Force into FRP MODE

                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ForceRPPMode(true, 4);

                    //Package Setup controls
                    ObjComm.StartTestCase(33, 7, objCoil, true);

                    //Provide control to user to place coil
                    ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Datum_50mm_Coil_1);

                    //Executing the ingress and insersion phase 
                    ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.TPR_Coil_1_5);
                    // A single received-power offset of 15 replaces the first case's multi-range
                    // offsets and guaranteed-power negotiation.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(true, 15);
                    // Waits on AddStatusMsgs, whose second element here is C_RPP rather than
                    // received power.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.TPR_Coil_1_5));
                    ObjComm.Stop_Service(testCase.TestId);
                    // Forced RP mode 4 is released only after the service has stopped, matching
                    // the first case.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ForceRPPMode(false, 4);
                }
            }
            else
            {
                //Update test result to NA for EPP WPC1.2
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                // Non-EPP profiles get PASS with this text, which ValidateTest keeps when no
                // capture exists.
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.");
            }
            return bRetVal;
        }

        /// <summary>
        /// Same grading entry as the first case: Aborted becomes NotTested, an empty capture
        /// becomes Error unless already PASS, and exceptions are only logged.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testcase = testCase.TestResultObject;
                    if (testcase.TestResult == TestResult.Aborted)
                        testcase.TestResult = TestResult.NotTested;
                    else
                        ValidateSubtest(testcase, qIvalidationhelpers[0]);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception _ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + _ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Builds child results 1 to 4. Everything hinges on finding a power transfer phase that
        /// carries a C_RPP packet with EPT_bm 11. Without one, only child 1 is added, with an error
        /// about the EPT packet.
        /// </summary>
        public bool ValidateSubtest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            var testcase = new QITestResult("TD_5_4_3_5 : Verify Power Transfer Phase", 1);
            var testcase2 = new QITestResult("TD_5_4_3_5 : Verify Response of RP/4", 2);
            var testcase3 = new QITestResult("TD_5_4_3_5 : Verify EPT data packet", 3);
            var testcase4 = new QITestResult("TD_5_4_3_5 : Verify Digital Ping after sending EPT data packet", 4);
            // Narrows the captured phases to power transfer phases before handing them to the
            // helper.
            List<QIPhaseControl> power_transfer_phases = qIvalidationhelper.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.QiPowerTransferPhase);
            QIPhaseControl power_transfer_phase = null;
            if (power_transfer_phases.Count > 0)
            {
                foreach (var item in power_transfer_phases)
                {
                    // Each pass passes the whole filtered list, not the current item, along with
                    // C_RPP, 11 and EPT_bm. A non-null phase ends the search.
                    power_transfer_phase = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(power_transfer_phases, Phase_Type.QiPowerTransferPhase, MsgType.C_RPP, 11, MsgDecodedEnum.EPT_bm, false);
                    if (power_transfer_phase != null)
                        break;
                }
            }
            if (power_transfer_phase != null)
            {
                testcase.UpdateTestResult(TestResult.PASS);
                testcase.UpdateTestDesc("BSUT entered into Power Transfer Phase");
                qITest.AddTest(testcase, true);
                // Same RP/4 check as the first case. Only packets whose RpPacketNum decodes to 4
                // count, and the first reply found marks child 2 as Error.
                List<QIMsg> RPData = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(power_transfer_phase.qIMsgs, MsgType._24_bit_Received_Power);
                List<QIMsg> allRp4DataPackets = new List<QIMsg>();
                foreach (QIMsg msg in RPData)
                {
                    QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.RpPacketNum);
                    if (qIMsgElement != null && qIMsgElement.DecodedVal == 4)
                    {
                        allRp4DataPackets.Add(msg);
                        QIMsg compliance = ObjComm.objhelper.GetQImessageResponse(power_transfer_phase.qIMsgs, msg, MsgDecodedEnum.C_Auth_Action);
                        if (compliance != null)
                        {
                            testcase2.UpdateTestResult(TestResult.Error);
                            testcase2.UpdateTestDesc("BUST sent response for RP4 data packet at " + StaticHelpers.FormatTime(msg.dStartTime, Units.SECONDS));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testcase2, compliance.GlobalPktIndex, compliance.dStartTime, compliance.dStopTime);
                            qITest.AddTest(testcase2, true);
                            break;
                        }
                    }
                }
                // Child 2 passes only if RP/4 packets exist and none drew a reply. With no RP/4
                // packets, it records that the tester failed to send them.
                if (allRp4DataPackets?.Count > 0)
                {
                    if (testcase2.TestResult != TestResult.Error)
                    {
                        testcase2.UpdateTestResult(TestResult.PASS);
                        testcase2.UpdateTestDesc("BSUT didnot sent any response for RP4 data packets.");
                        qITest.AddTest(testcase2, true);
                    }
                }
                else
                {
                    testcase2.UpdateTestResult(TestResult.Error);
                    testcase2.UpdateTestDesc("Tester failed to send RP4 data packets");
                    qITest.AddTest(testcase2, true);
                }
                // The first C_RPP message in the phase is treated as the EPT packet for both the
                // timing and the code checks.
                QIMsg EPT = power_transfer_phase.qIMsgs.Find(x => x.msgType == MsgType.C_RPP);
                if (EPT != null)
                {
                    // The first Certificate packet in the phase marks the start point for the EPT
                    // timing.
                    QIMsg RP = ObjComm.objhelper.GetExpectedPacketfromPhase(power_transfer_phase, MsgType.Certificate, 1);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(testcase3, EPT.GlobalPktIndex, EPT.dStartTime, RP.dStartTime);

                    // The gap is EPT start minus Certificate start. For example, Certificate at
                    // 3.0 s and EPT at 70.0 s give 67 s, which passes; 50 s would be Error.
                    double cnt = EPT.dStartTime - RP.dStartTime;
                    if (cnt > 60)
                        testcase3.UpdateTestResult(TestResult.PASS);
                    else
                        testcase3.UpdateTestResult(TestResult.Error);

                    testcase3.UpdateTestDesc("Tester sent EPT packet at " + StaticHelpers.FormatTime(cnt, Units.SECONDS) + " after entering into Power Transfer phase.");
                    testcase3.UpdateTestDesc("Tester sent EPT packet at " + StaticHelpers.FormatTime(EPT.dStartTime, Units.SECONDS));
                    // The code check below sets the result again; a matching code of 11 (0x0B)
                    // passes only if the timing check has not already failed.
                    var eachdecodedval = ObjComm.objhelper.GetQIdecodedElement(EPT.iMsgElements, MsgDecodedEnum.EPT_bm);
                    if (eachdecodedval != null && eachdecodedval.DecodedVal == 11)
                    {
                        if (testcase3.TestResult != TestResult.Error)
                            testcase3.UpdateTestResult(TestResult.PASS);
                        testcase3.UpdateTestDesc("Tester sent EPT packet with 0x0B.");
                        qITest.AddTest(testcase3, true);
                    }
                    else
                    {
                        testcase3.UpdateTestResult(TestResult.Error);
                        testcase3.UpdateTestDesc("Tester failed to send EPT packet with 0x0B.");
                        qITest.AddTest(testcase3, true);
                    }
                }
                else
                {
                    testcase3.UpdateTestResult(TestResult.Error);
                    testcase3.UpdateTestDesc("Tester failed to send EPT data packets");
                    qITest.AddTest(testcase3, true);
                }
                // Looks for a selection phase relative to the power transfer phase's index, with 0
                // and MsgType.NONE as the remaining criteria.
                QIPhaseControl qiphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QiSelectionPhase, power_transfer_phase.index, 0, MsgType.NONE);
                if (qiphase != null)
                {
                    // Measures from the EPT start to the first C_Ping in that selection phase. EPT
                    // at 70.0 s and ping at 70.3 s give 0.3 s, which passes. A gap of 0.5 s or
                    // more is FAIL rather than Error.
                    QIMsg dp = ObjComm.objhelper.GetExpectedPacketfromPhase(qiphase, MsgType.C_Ping, 1);
                    double cnt = dp.dStartTime - EPT.dStartTime;
                    if (cnt < 0.5)
                        testcase4.UpdateTestResult(TestResult.PASS);
                    else
                        testcase4.UpdateTestResult(TestResult.FAIL);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(testcase4, dp.GlobalPktIndex, dp.dStartTime, EPT.dStartTime);
                    testcase4.UpdateTestDesc("BSUT took " + StaticHelpers.FormatTime(cnt, Units.SECONDS) + " for responding to digital ping");
                    qITest.AddTest(testcase4, true);
                }
                else
                {
                    // No matching selection phase means no digital ping was found, so child 4 is
                    // recorded as Error.
                    testcase4.UpdateTestResult(TestResult.Error);
                    testcase4.UpdateTestDesc("BSUT failed to respond for Digital pings");
                    qITest.AddTest(testcase4, true);
                }
            }
            else
            {
                // The message blames the EPT packet because only a phase holding the expected EPT
                // packet counts here.
                testcase.UpdateTestResult(TestResult.Error);
                testcase.UpdateTestDesc("Tester unable to send EPT data packet.");
                qITest.AddTest(testcase, true);
            }
            return bRetVal;
        }
        /// <summary>
        /// Same two-element wait condition as the first case, except the second element waits for
        /// C_RPP; its operator text still refers to an RP packet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            StatusMessageElement certificateidrec = new StatusMessageElement(MsgType.Certificate, false, 1, MsgDecodedEnum.C_Auth_Action, null);
            certificateidrec.strReceivedExpData = "Tester established Communication with BSUT.";
            certificateidrec.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessages.Add(certificateidrec);
            StatusMessageElement Rp_packetsent = new StatusMessageElement(MsgType.C_RPP, false, 2, MsgDecodedEnum.C_Auth_Action, null);
            Rp_packetsent.strReceivedExpData = "Tester sent RP packet.";
            Rp_packetsent.strNotreceivedExpData = "Tester yet to send RP packet, please adjust the coil";
            statusMessages.Add(Rp_packetsent);
            return new StatusMessage(statusMessages, 2);
        }
        #endregion
    }
}
