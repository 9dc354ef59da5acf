/*
 * Runs one ASK modulation compliance pattern against a receiver and grades the captured traffic.
 * ExecuteTestcase saves the memory bank, starts the tester with a pattern id and a one-hot
 * sub-test mask taken from the test case enum, waits for messages and stores them in
 * qIvalidationhelpers. ValidateTest passes the first stored capture to ValidateSubTest. That
 * method checks the frequency assertions, finds where control stabilized and collects the ASK
 * packets in a five-second window after it. It then counts how many pass the phase and magnitude
 * eye limits chosen by UpdateTestLimits, and a 95% threshold on that count decides the main
 * result.
 */
#region References

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;

#endregion

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements
{
    /// <summary>
    /// [5.11]-1352 to 1361
    /// </summary>
    internal class MPP_PRX_PHY_ASK_MOD : TCExecutionAbstract
    {
        #region Private Variables
        /// <summary>
        /// Length in seconds of the ASK capture window; the initializer gives 0 and the constructor
        /// sets it to 5 before any test method uses it.
        /// </summary>
        private readonly int ASKcaptureRequiredInSec = 0;
        #endregion
        #region Default Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public MPP_PRX_PHY_ASK_MOD()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Five seconds bounds the ASK packet window in ValidateSubTest and is formatted into
            // the test2 description and the status text.
            ASKcaptureRequiredInSec = 5;
        }
        #endregion

        #region Interface Virtual Methods

        /// <summary>
        /// check exit and entry criteria before running a test case
        /// </summary>
        public override void PreExecutionCheck()
        {
            //e.g. PTx Version, Power/Singal strength(<3V)
        }

        /// <summary>
        /// Testcase execution business logic
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool function_passed = false;
            //start the test case is PATCH allow mode
            ObjComm.Start_Service(testCase.TestId);
            //save the membank
            JSONSerializer.SerializeInBin(FWAppObj.FWHost.RTDataManager.m_MemBank_MPP, FWAppObj.FWHost.DirSignalPath + "MemBankData.bin");
            // Maps the pattern enum to 1, 2, 4 or 8; an enum outside those groups yields 0.
            int PatternId = GetPositionId(testCase.TestCaseEnum);
            // One-hot mask built from the _TC number in the short name, so _TC6 sends 0x20.
            int SubTestId = GetSubTestID(testCase.TestCaseEnum);

            // Capture time grows with the number of selected test cases, so a batch of three waits
            // three times the base constant.
            int captureTime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            ObjComm.startTestCase_MPP((int)PTx_CTRLREQ.ASK_MOD, SubTestId, MPP_TestCase_Phase_TPT.ASK_PHY_MOD, true, PatternId);
            // The maximum message interval is converted from seconds to milliseconds for the wait
            // call, and iFWmsupdateCount gives the current message count.
            ObjComm.waitforvalidMsgs((int)(CaptureInfo.MaximumMsgInterval * 1000d), captureTime, ObjComm.iFWmsupdateCount);
            // Only one helper is added per run, and ValidateTest reads index 0.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._MPP_PRX_PHY_ASK_ME_, testCase.TestResultObject.TestCoilType));
            ObjComm.Stop_Service(testCase.TestId);
            // The returned flag stays false on every path; the outcome lives in
            // testCase.TestResultObject.
            return function_passed;
        }

        /// <summary>
        /// Validate prerequisites to execute the validation
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            //e.g. PTx Operating frequency check
            return true;
        }

        /// <summary>
        /// Testcase validation business logic for overall test case
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool function_passed = false;

            //filter captured packets to perform validation
            //[5.3]
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest writes its verdict into TestResultObject, which the next line
                // pushes back through UpdateTestResult.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                //Overall test result, description and Measurements update to testcase object
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);          
            }
            else
            {
                // With no capture, ValidateSubTest never runs and the case is marked NotTested
                // with a rerun hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return function_passed;
        }

        /// <summary>
        /// Grades one capture in stages: frequency assertions, the XCE_STS control packet, control
        /// stabilization, ASK timing within the window, and then eye measurements. A failure at any
        /// stage returns early. The finally block still publishes test1 and any per-packet results
        /// in test3 to testobj.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool function_passed = false;
            QITestResult test1 = new QITestResult(MTPPTestCaseAssr.NPASS_VALIDATION_STR, MPP_Messages_TPT.MSG1);
            QITestResult test2 = new QITestResult(string.Format(MTPPTestCaseAssr.ASK_CONTROL_PERIODCITY_STR_, ASKcaptureRequiredInSec), MPP_Messages_TPT.MSG2);
            List<QITestResult> test3 = new List<QITestResult>();

            List<QITestResult> iTestList = new List<QITestResult>() { test1, test2 };
            try
            {
                // StInd is passed by ref through every assertion check and later reset to packet
                // indexes, so each search starts where the previous one ended.
                int StInd = 0;

                // SpInd caps every index-based search at the capture's stop index.
                int SpInd = QiPktData.tcParams.TestStopInd;

                //set the criteria for phase eye result
                var phaseAssertion = QiPktData.tcParams._128kHzAssertion;
                var magAssertion = QiPktData.tcParams._360kHzAssertion;
                bool Istest1Pass = true;
                // Each of test1 and test2 is checked against the 128 kHz and then the 360 kHz
                // assertion; the first false check ends validation, leaving test1 as the helper
                // marked it.
                foreach (var QITest in iTestList)
                {
                    Istest1Pass = ObjComm.obj_MPPhelper.CheckForAssertionStatus(QITest, phaseAssertion, ref StInd, "128kHz");
                    if (Istest1Pass == false) return function_passed;
                    Istest1Pass = ObjComm.obj_MPPhelper.CheckForAssertionStatus(QITest, magAssertion, ref StInd, "360kHz");
                    if (Istest1Pass == false) return function_passed;
                }

                test1.UpdateTestDesc(MTPPTestCaseAssr.NPASS_VALIDATION_RESULT_STR_);

                //[5.3.1]
                bool bPass;
                // Searches allmgs between StInd and SpInd for an ASK control packet with the
                // XCE_STS field; bPass reports whether a match was found.
                QIMsg XceStabilizedPkt = ObjComm.obj_MPPhelper.ValidatePacket(
                    QiPktData.allmgs, MsgType.ASK_CONTROL,
                    MsgDecodedEnum.XCE_STS, 0, test1, StInd, SpInd, out bPass);

                if (bPass)
                {
                    // Starting the stabilization search at the XCE_STS packet keeps earlier,
                    // unsettled control traffic out of it.
                    StInd = XceStabilizedPkt.iMsgInd;

                    //Verify phase/magnitude is stable
                    int foundStIndex = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(StInd, QiPktData.allmgs, test1,
                        out AssersionMsg AssertedMessage, SpInd);

                    // A returned index of 0 or less is treated as no stabilization, and nothing
                    // further is graded.
                    if (foundStIndex > 0)
                    {
                        iMsg XCEStabilizedPkt = QiPktData.allmgs[foundStIndex];

                        int Npass = 0;
                        int Npass_mag = 0;
                        int Npass_phase = 0;

                        // The first ASK packet that starts after the stabilized message ends
                        // anchors the window, so window start plus five seconds gives the limit
                        // (first ASK at 12.3 s gives 17.3 s).
                        QIMsg QISTD_ASKPkt = QiPktData.qIMsgs.Find(x => x.msgCategory == MsgCategory.ASK && x.dStartTime > XCEStabilizedPkt.dStopTime);
                        if (QISTD_ASKPkt == null)
                        {
                            test1.UpdateTestResult(TestResult.NotTested);
                            test2.UpdateTestResult(TestResult.NotTested);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test1, AssertedMessage,
                                $"TPT failed to log ASK packet after control stabilized");
                            return function_passed;
                        }
                        double expectedCaptureLimit = QISTD_ASKPkt.dStartTime + ASKcaptureRequiredInSec;
                        // Packets are kept when they start after the stabilized message's start
                        // time and no later than the limit, so the anchor packet itself is
                        // included.
                        List<QIMsg> filteredAsks = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.ASK && x.dStartTime>XCEStabilizedPkt.dStartTime && x.dStartTime <= expectedCaptureLimit);
                        if (filteredAsks.Count > 0) 
                        {
                            // Only when the packet timings over the window pass does eye grading
                            // run; otherwise test1 keeps its earlier state.
                            bool res = ObjComm.obj_MPPhelper.ValidatePacketTimings(iTestList, test2, filteredAsks, AssertedMessage, ASKcaptureRequiredInSec);

                            if (res)
                            {
                                StatusWindow.TestCurrentstep = $"Captured {filteredAsks.Count} ASK packets for {ASKcaptureRequiredInSec} seconds";

                                // [5.3.2] : Validate that PRx transmitted at least one ASK packet in the 5 capture window
                                int startsInd = 0;
                                bool testcase_aborted = false;

                                // UpdateTestLimits builds eye limits for the current mode and
                                // pattern. UpdateEyeMeasureForQIPkts then grades every filtered
                                // ASK packet from index 0, adds per-packet results to test3, and
                                // returns the overall, magnitude and phase pass counts plus a
                                // user-abort flag.
                                UpdateTestLimits(out EyeResultsLimits MagEyeresults, out EyeResultsLimits PhaseEyeResults);
                                (Npass, Npass_mag, Npass_phase, testcase_aborted) = ObjComm.obj_MPPhelper.UpdateEyeMeasureForQIPkts(test3, filteredAsks, startsInd, PhaseEyeResults, MagEyeresults);

                                if (testcase_aborted)
                                {
                                    test1.UpdateTestDesc("[INC]:User stopped or skipped the test case");
                                    test1.UpdateTestResult(TestResult.NotTested);
                                }

                                int Ntotal = filteredAsks.Count;
                                // The threshold is 95% of the packets rounded down, but never
                                // below one: 40 packets need 38, while a single packet gives
                                // floor(0.95)=0, which is raised to 1.
                                double Npass_limit = Math.Max(Math.Floor(Ntotal * 0.95), 1);

                                // Npass is recorded with the first windowed packet's start time;
                                // the list is non-empty on this path.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(
                                    MeasurementType_TPT.Npass_100142, filteredAsks.FirstOrDefault().dStartTime, Npass));

                                // A user abort keeps the NotTested result set above.
                                if (testcase_aborted)
                                    test1.UpdateTestResult(TestResult.NotTested);
                                else if (Npass >= Npass_limit)
                                    test1.UpdateTestResult(TestResult.PASS);
                                else
                                    test1.UpdateTestResult(TestResult.FAIL);

                                // The threshold and all counts go into the description whatever
                                // the verdict, so a FAIL shows how far Npass fell short.
                                test1.UpdateTestDesc($"max( floor(Ntotal* 95%), 1 ): {Npass_limit}");
                                test1.UpdateTestDesc($"Npass_mag: {Npass_mag}\n" +
                                                     $"Npass_phase: {Npass_phase}\n" +
                                                     $"Ntotal: {Ntotal}\n" +
                                                     $"Npass: {Npass}");
                            }
                        }
                        else
                        {
                            // A stabilized capture with no ASK packets in the window cannot be
                            // graded, so test1 becomes NotTested rather than FAIL.
                            test1.UpdateTestDesc("[INC]:PRx failed to send ASK packets after stablization for 5 second interval");
                            test1.UpdateTestResult(TestResult.NotTested);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and not rethrown, so the finally block
                // still publishes whatever test1 holds.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            finally
            {
                // Only test1 goes through UpdateMainTestRes to form the main result; the
                // per-packet entries in test3 are appended to TestList directly.
                var tmpList = new List<QITestResult>();
                tmpList.Add(test1);
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, tmpList);
                testobj.TestList.AddRange(test3);
            }
            return function_passed;
        }

        /// <summary>
        /// No regrouping of captured messages is done for this test case.
        /// </summary>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
        #endregion

        #region helpers

        /// <summary>
        /// In LC360kHz mode both eyes use 13 as the second argument. Otherwise phase uses 17, and
        /// magnitude uses 19 for PAT1/PAT2 variants, 16 for PAT4/PAT8 variants, and stays null for
        /// any other enum.
        /// </summary>
        private void UpdateTestLimits( out EyeResultsLimits PhaseEyeResults, out EyeResultsLimits MagEyeResults)
        {
            try
            {
                // DecodeHelper.DecodedAppmode is shared decoder state, so the limits follow
                // whatever mode was last decoded.
                if (DecodeHelper.DecodedAppmode == QIAppMode.LC360kHz)
                {
                        MagEyeResults = new EyeResultsLimits(300, 13, true);
                        PhaseEyeResults = new EyeResultsLimits(3, 13, false);
                }
                else
                {
                    PhaseEyeResults = new EyeResultsLimits(3, 17, false);
                    // Starts null so that patterns outside both groups below get no magnitude
                    // limit.
                    MagEyeResults = null;

                    if ( (testCase.TestCaseEnum == ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT1 || 
                          testCase.TestCaseEnum == ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT1_1 ||
                          testCase.TestCaseEnum == ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT1_2 || 
                          testCase.TestCaseEnum == ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT2 || 
                          testCase.TestCaseEnum == ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT2_1 ||
                          testCase.TestCaseEnum == ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT2_2))                    
                    {
                        MagEyeResults = new EyeResultsLimits(300, 19, true);                       
                    }
                    else if ((testCase.TestCaseEnum == ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT4 ||
                              testCase.TestCaseEnum == ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT4_1 ||
                            testCase.TestCaseEnum == ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT8 ||
                            testCase.TestCaseEnum == ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT8_1))
                    {                      
                        MagEyeResults = new EyeResultsLimits(300, 16, true);
                    }                   
                }
            }
            catch (Exception EX)
            {
                // Both outputs must be assigned before leaving, so any exception yields null
                // limits and a log entry.
                PhaseEyeResults = null;
                MagEyeResults = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, StaticHelpers.GetCurrentClassMethodName(EX));
            }
        }
        /// <summary>
        /// Pattern variants with suffixes _1 and _2 share their base pattern's id; any enum not
        /// listed returns 0.
        /// </summary>
        private int GetPositionId(ComplianceTestEnum testCaseEnum)
        {
            int pos_id = 0;
            switch (testCaseEnum)
            {
                case ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT1:
                case ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT1_1:
                case ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT1_2:
                    pos_id = 1;

                    break;

                case ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT2:
                case ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT2_1:
                case ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT2_2:
                    pos_id = 2;



                    break;
                case ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT4:
                case ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT4_1:
                    pos_id = 4;

                    break;
                case ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT8:
                case ComplianceTestEnum._MPP_PRX_PHY_ASK_ME_ALG1_PAT8_1:
                    pos_id = 8;
                    break;

            }
            return pos_id;
        }
        /// <summary>
        /// Returns a mask with one bit set for the test case's _TC number, or 0 if the short name
        /// cannot be parsed.
        /// </summary>
        private int GetSubTestID(ComplianceTestEnum testCaseEnum)
        {
            int SubTestId = 0x00;
            try
            {
                string shrtname = testCaseEnum.GetTestCaseShortNameFromEnum(); //_MPP_PRX_PHY_ASK_ME_ALG1_PAT1_TC6

                // Takes the first _TC followed by digits, so a short name ending in _TC6 yields
                // "_TC6" and then "6".
                string lastelement = Regex.Match(shrtname, $@"_TC\d+").Value;
                lastelement = lastelement.Replace("_TC", "");

                // A name without _TC digits gives an empty match, which int.Parse rejects; the
                // catch then logs it and 0 is returned.
                int TCId = int.Parse(lastelement);

                // Set the TC bit 
                int bitPos = TCId - 1;
                // TC numbers start at 1, so TC1 sets bit 0 (0x01) and TC6 sets bit 5 (0x20).
                SubTestId |= 1 << bitPos;


            }
            catch (Exception EX)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(EX));
            }

            return SubTestId;
        }

        #endregion
    }
}
