/*
 * Runs and judges a two-profile magnetic-cover presence check, capturing PRx packets in
 * ExecuteTestcase and grading them in ValidateTest. ExecuteTestcase starts an MPP or EPP session,
 * waits for messages, wraps the captured messages in a QIvalidationhelper and stops the service
 * under the test id that the start branch or the operator prompt left in place. ValidateTest then
 * routes MPP captures through ValidateSubTest and EPP captures through ValidateSubTestEPP. Both
 * locate where power transfer starts and hand the following packets to ProcessPTPackets.
 * ProcessPTPackets counts them against ExpectedPktCnt and checks that the packet type of the other
 * profile does not appear.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses
{
    /// <summary>
    /// The constructor fixes the profile and the packet type that must appear; every later method
    /// branches on CurrentProfile, so the capture and the validation must run on the same instance.
    /// </summary>
    public class Helper_CMAG001_01_Magnetic_Cover_Presence_Check : TCExecutionAbstract
    {
        #region Local Variables
        /// <summary>
        /// Packet type the captured set must contain. It is the MPP magnetic rest-hysteresis packet
        /// for MPP and Control_Error for EPP.
        /// </summary>
        private MsgType MsgTypeValue { get; set; }
        private DutProfile CurrentProfile { get; set; }
        /// <summary>
        /// Number of packets graded after power transfer begins; both the count check and the type
        /// search look only at this many packets.
        /// </summary>
        int ExpectedPktCnt;
        /// <summary>
        /// Set by ExecuteTestcase when an MPP run was skipped or force-stopped; it suppresses the
        /// operator prompt that follows the capture.
        /// </summary>
        public bool isMPPSkipedExecution { get; set; } = false;
        /// <summary>
        /// Operator's answer to the cover-removal prompt; it stays at its default when the prompt
        /// was not shown.
        /// </summary>
        public DialogResult MppToEppSwitchStatus;

        #endregion Local Variables

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the Helper_CMAG001_01_Magnetic_Cover_Presence_Check class.
        /// </summary>
        public Helper_CMAG001_01_Magnetic_Cover_Presence_Check(DutProfile currentProfile)
        {
            ExpectedPktCnt = 50;
            // A profile other than MPP or EPP leaves CurrentProfile and MsgTypeValue unassigned,
            // so later profile checks match neither branch.
            if (currentProfile.Equals(DutProfile.MPP))
            {
                CurrentProfile = DutProfile.MPP;
                MsgTypeValue = MsgType.MPP_CE_EPT_MAG_MPP_IN_RESTHYST;
            }
            else if (currentProfile.Equals(DutProfile.EPP))
            {
                CurrentProfile = DutProfile.EPP;
                MsgTypeValue = MsgType.Control_Error;
            }
        }
        #endregion Constructor

        #region Methods

        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns true only when an MPP run was skipped or force-stopped and the capture holds a
        /// matching skip assertion; otherwise it returns false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isPTEntered = false;
            string testId = testCase.TestId;
            ObjComm.Start_Service(testId, null, false, 223);
            // The wait scales with the number of selected test cases; for example, three selected
            // cases wait three times the per-case constant.
            int expectedValidationWaitTimeResting = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType iCoiltype = CoilType.DUT_With_Magnetic_Cover;
                if (CurrentProfile.Equals(DutProfile.MPP))
                {
                    ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.MPP_TPT, notApplicableState: true);
                    // The "_MPP" suffix makes Stop_Service close the MPP-tagged session, and the
                    // skip check below also requires it.
                    testId = EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum) + "_MPP";
                }
                else if (CurrentProfile.Equals(DutProfile.EPP))
                {
                    ObjComm.startTestCase_V201(SectionID_V201.CEP_EPT, 5, MPP_Helper.subTestId, iCoiltype);//EPP power xfer start
                }
                // Blocks until valid messages arrive or the scaled wait runs out; Getupdatedmsgs
                // below reads what was gathered.
                ObjComm.waitforvalidMsgs(10, expectedValidationWaitTimeResting, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                if (CurrentProfile.Equals(DutProfile.MPP) && (CommonHelper.IsSkip_testCase || CommonHelper.ForceStoptestCase) && testId.EndsWith("_MPP"))
                {
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                           ComplianceSubtestEnum.SETCOIL_TPR, iCoiltype));
                    // Only the skip reasons "forcefully skipped" and "input invalid" count. A null
                    // assertion list leaves validAssertion null, so isPTEntered stays false.
                    var validAssertion = qIvalidationhelpers[0].FWassersionMsgs?.Find(x => x.testStatus == TestStatus.TestSkippedForceFuilly || x.testStatus == TestStatus.TestSkipedInputValInvalid);
                    isPTEntered = validAssertion != null;
                    isMPPSkipedExecution = true;
                    // A skipped run stops the service under the plain test id rather than the
                    // "_MPP" one.
                    testId = testCase.TestId;
                }
                else
                {
                    // Every selected run that was not skipped still stores its capture, so
                    // ValidateTest finds at least one helper.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                           ComplianceSubtestEnum.SETCOIL_TPR, iCoiltype));
                }
            }

            // This step runs even when the test case is not selected, as long as the profile is
            // MPP and the run was not skipped.
            if (CurrentProfile.Equals(DutProfile.MPP) && !isMPPSkipedExecution)
            {

                MppToEppSwitchStatus = FWAppObj.FWHost.ShowMessage("Remove and place the PRxDUT without the magnetic cover", null, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                if (MppToEppSwitchStatus == DialogResult.Cancel)
                {
                    // Cancel makes the service stop under the plain test id instead of the "_MPP"
                    // id.
                    testId = testCase.TestId;
                }
            }
            ObjComm.Stop_Service(testId, null, false);

            return isPTEntered;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Always returns false. The verdict is written into testCase.TestResultObject rather than
        /// returned.
        /// </summary>
        public override bool ValidateTest()
        {
            bool isPTEntered = false;
            if (qIvalidationhelpers.Count > 0)
            {
                if (CurrentProfile.Equals(DutProfile.MPP))
                {
                    // MPP validation reads index 1, so a single capture is copied into a second
                    // helper built from the same messages, subtest and coil type.
                    if (qIvalidationhelpers.Count < 2)
                    {
                        var tempQiPktVal = qIvalidationhelpers[0];
                        qIvalidationhelpers.Add(new QIvalidationhelper(tempQiPktVal.allmgs,
                            tempQiPktVal.CompSubtestEnum, tempQiPktVal.coilType_TPR));
                    }
                    // Sub-test validation runs only when the MPP helper accepts the test
                    // parameters; otherwise the overall result keeps whatever it already held.
                    var result = ObjComm.obj_MPPhelper.UpdateTestCaseValParams(testCase, qIvalidationhelpers[1]);
                    if (result)
                        ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[1]);
                }
                else
                {
                    // Each existing sub-test result is merged into the overall result before the
                    // EPP check adds its own.
                    foreach (var item in testCase.TestResultObject.TestList)
                    {
                        testCase.TestResultObject.UpdateTestResult(item.TestResult);
                    }
                    ValidateSubTestEPP(testCase.TestResultObject, qIvalidationhelpers[0]);
                }
                // Re-applies the overall result to itself after the sub-tests have written their
                // verdicts.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture was stored, for example because the test case was not selected, so
                // the test is marked incomplete.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return isPTEntered;
        }

        /// <summary>
        /// For MPP, the 128kHz and then the 360kHz assertions must pass before any packets are
        /// graded; a failure returns early, and the finally block still posts both results.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isPTEntered = false;
            QITestResult itest = new QITestResult($"Verify PRx sent {ExpectedPktCnt} data packet in S1");
            QITestResult itest1CntCheck = new QITestResult("Set S1 Results : Verify XCE data packet in set S1");

            try
            {
                // Set S1 section
                int startIndex = 0;
                // TestStopInd bounds the packet-index window passed to ProcessPTPackets.
                int lastIndex = QiPktData.tcParams.TestStopInd;
                var _128TempAssersion = QiPktData.tcParams._128kHzAssertion;
                var _360TempAssersion = QiPktData.tcParams._360kHzAssertion;
                bool status = false;
                // startIndex is passed by ref, so each assertion check moves the search start
                // forward for the next one.
                status = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest, _128TempAssersion, ref startIndex, "128kHz", true);
                if (!status)
                {
                    return isPTEntered;
                }

                status = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest, _360TempAssersion, ref startIndex, "360kHz", true);
                if (!status)
                {
                    return isPTEntered;
                }

                (isPTEntered, startIndex) = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(QiPktData, itest1CntCheck, startIndex, lastIndex);
                // With Control_Error as the forbidden type, any EPP control-error packet among the
                // first 50 fails the MPP run.
                ProcessPTPackets(QiPktData.qIMsgs, startIndex, lastIndex, itest1CntCheck, itest, "S1", MsgType.Control_Error);
            }
            catch (Exception ex)
            {
                // A thrown exception is only logged; the finally block still posts whatever the
                // two results hold.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest, itest1CntCheck });
            }
            return isPTEntered;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }

        /// <summary>
        /// For EPP, power transfer begins either after the first ACKed CEP command with decoded
        /// value 0 or at the first Control_Error packet. Packets from that point are graded with
        /// the MPP rest-hysteresis packet as the forbidden type.
        /// </summary>
        public bool ValidateSubTestEPP(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isPTEntered = false;
            QITestResult itest = new QITestResult($"Verify PRx sent {ExpectedPktCnt} data packet in S2");
            QITestResult itest1CntCheck = new QITestResult("Set S2 Results : Verify CE data packet in set S2", 2);

            try
            {
                List<QIMsg> messagesForTest = new List<QIMsg>();
                // The null-conditional makes a CEP command that has no decoded CEPCmd element fail
                // the match instead of throwing.
                var _0bDProtPktMsgs = QiPktData.qIMsgs.FindAll(x => x.msgType.Equals(MsgType.CEP_CMD) && x.iMsgElements.GetMsgElement(MsgDecodedEnum.CEPCmd)?.DecodedVal == 0);
                if (_0bDProtPktMsgs.Count > 0)
                {
                    // Find the 0B Prot Packet Which is responsible from entering PT
                    foreach (var item in _0bDProtPktMsgs)
                    {
                        // Each candidate is tried in capture order, and the first one with an ACK
                        // response wins.
                        var qiResponse = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, item, MsgDecodedEnum.CheckSum);
                        if (qiResponse?.msgType == MsgType.ACK)
                        {
                            // A strict comparison excludes the ACK itself, so grading starts with
                            // the packet after it.
                            messagesForTest = QiPktData.qIMsgs.FindAll(x => x.dStartTime > qiResponse.dStartTime);
                            ProcessPTPackets(messagesForTest, 0, int.MaxValue, itest1CntCheck, itest,
                                $"S2", MsgType.MPP_CE_EPT_MAG_MPP_IN_RESTHYST);
                            break;
                        }
                    }
                    // If not Found 0B Resp
                    if (messagesForTest.Count == 0)
                    {
                        // This case also covers an ACK found with no packets after it, since
                        // messagesForTest is then empty as well.
                        itest.UpdateTestResult(TestResult.INCOMPLETE);
                        itest.UpdateTestDesc($"[INC]: PRx failed to enter PT phase, verify the setup and rerun");
                    }
                }
                else
                {
                    // First CE Packet Which is responsible from entering PT
                    var _1stCEPkt = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Control_Error);
                    if (_1stCEPkt != null)
                    {
                        // A comparison with >= keeps the first Control_Error packet in the graded
                        // set.
                        messagesForTest = QiPktData.qIMsgs.FindAll(x => x.dStartTime >= _1stCEPkt.dStartTime);
                        ProcessPTPackets(messagesForTest, 0, int.MaxValue, itest1CntCheck, itest, $"S2",
                                MsgType.MPP_CE_EPT_MAG_MPP_IN_RESTHYST);
                    }
                    else
                    {
                        itest.UpdateTestResult(TestResult.INCOMPLETE);
                        itest.UpdateTestDesc("[INC]: PRx failed to enter PT Phase, Verify the setup and rerun");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest, itest1CntCheck });
            }
            return isPTEntered;
        }

        /// <summary>
        /// The fourth argument receives the packet-type verdict and the fifth the count verdict.
        /// Both callers pass their count-titled result in the fifth position.
        /// </summary>
        public void ProcessPTPackets(List<QIMsg> messages, int startIndex, int endIndex,
              QITestResult itest, QITestResult itest1CntCheck, string setDescription, MsgType unexpectedType)
        {
            try
            {
                // Keeps only certification TX messages whose indices fall in the window, then
                // takes at most 50. For example, 73 matches keep the first 50, and 37 matches keep
                // all 37.
                var msgList = messages.Where(x => x.iMsgInd >= startIndex && x.iMsgInd <= endIndex && x.msgCategory == MsgCategory.QI_CERT_TX_MSG).Take(ExpectedPktCnt).ToList();

                if (msgList != null)
                {
                    // For EPP, the count result is linked to the span running from the first to
                    // the last kept packet.
                    if (CurrentProfile == DutProfile.EPP && msgList.Count > 0)
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1CntCheck, msgList.First().GlobalPktIndex,
                          msgList.First().dStartTime, msgList.Last().dStopTime);
                    }
                    // With 37 packets the count check is incomplete, and the type check is left
                    // untouched.
                    if (msgList.Count < ExpectedPktCnt)
                    {
                        itest1CntCheck.UpdateTestResult(TestResult.INCOMPLETE);
                        itest1CntCheck.UpdateTestDesc($"[INC]: TPT failed to log {ExpectedPktCnt} data packets in {setDescription} after entering PT phase");
                    }
                    else
                    {
                        itest1CntCheck.UpdateTestResult(TestResult.PASS);
                        itest1CntCheck.UpdateTestDesc($"[PASS]: TPT logged {ExpectedPktCnt} PRx data packets");
                        // Verify our porfile is reported
                        QIMsg unexpectedPacketMsg = msgList.FirstOrDefault(x => x.msgType == unexpectedType);
                        // The forbidden type is searched first, so it fails the run even when the
                        // expected type is also present.
                        string udesc = EnumHelper.GetEnumDescription(unexpectedType);
                        QIMsg expectedPacketMsg = msgList.FirstOrDefault(x => x.msgType == MsgTypeValue);
                        string desc = EnumHelper.GetEnumDescription(MsgTypeValue);
                        // Given no forbidden packet, the verdict rests on whether MsgTypeValue
                        // appears among the kept packets.
                        if (unexpectedPacketMsg == null)
                        {
                            if (expectedPacketMsg != null)
                            {
                                itest.UpdateTestResult(TestResult.PASS);
                                itest.UpdateTestDesc("[PASS]: " + setDescription + " contain " + desc + " data packet");
                                itest.UpdateTestDesc(setDescription + " does not contain " + udesc + " data packet");
                            }
                            else
                            {
                                itest.UpdateTestResult(TestResult.FAIL);
                                itest.UpdateTestDesc("[FAIL]: " + setDescription + " does not contain " + desc + " data packet");
                                itest.UpdateTestDesc(setDescription + " does not contain " + udesc + " data packets");
                            }
                            if (CurrentProfile == DutProfile.EPP)
                            {
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, msgList.First().GlobalPktIndex,
                                  msgList.First().dStartTime, msgList.Last().dStopTime);
                            }
                        }
                        else
                        {
                            // The failure text carries the start time of the first forbidden
                            // packet. For EPP, the result is mapped to that packet alone.
                            itest.UpdateTestResult(TestResult.FAIL);
                            itest.UpdateTestDesc($"[FAIL]: {setDescription} contains {udesc} data packet at {unexpectedPacketMsg.dStartTime}s");
                            if (CurrentProfile == DutProfile.EPP)
                            {
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, unexpectedPacketMsg);
                            }
                        }
                    }
                }
                else
                {
                    itest1CntCheck.UpdateTestResult(TestResult.INCOMPLETE);
                    itest1CntCheck.UpdateTestDesc("[INC]: TPT failed to log expected data packets");
                }
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this one logs at Log level, and no result is marked,
                // so both verdicts keep the state reached before the exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        #endregion Methods
    }
}
