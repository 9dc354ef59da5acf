/*
 * Runs a position-dependent ASK modulation test for one L1 or L2 variant. It passes when enough
 * packets sent after control stabilizes meet the eye limits. ExecuteTestcase derives a position id
 * and a one-bit sub-test mask from the variant enum, starts the run on the tester and stores the
 * captured messages. ValidateSubtest checks the 128 kHz and 360 kHz assertions, finds an
 * application-control LI diagnostic message, waits for stabilization as reported by
 * VerifyControlStatbilizes, and collects DiscoverySelect packets from the following 5 s. Magnitude
 * eye limits depend on whether the variant is L1 or L2, and the pass count must reach 95 % of the
 * collected packets, rounded down, but at least one.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AppFrameWork;
using ElteNor;
using QiDataResultsModel;
using static WelvoTra.MPP_Helper;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Physical_Layer_Requirements
{

    public class TD_1_9_6_MPP_PRX_PHY_ASK_MOD : iTestCase
    {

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

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_1_9_6_MPP_PRX_PHY_ASK_MOD()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // This assigns a static field on MPP_Helper, so the flag stays set for any code that
            // reads it after this object is constructed.
            MPP_Helper.enableFWAssertion = true;
        }

        public bool ExecuteTestcase()
        {
            bool iret = false;
            ObjComm.Start_Service(testCase.TestId);
            FWAppObj.FWHost.RTDataManager.m_MemBank_MPP.SerializeInBin(FWAppObj.FWHost.DirSignalPath + "MemBankData.bin");
            // pos_id is 1, 2, 4 or 8 depending on the variant, or 0 for any other enum, and is
            // passed as the extra last argument of startTestCase_MPP.
            int pos_id = GetPositionId(testCase.TestCaseEnum);
            // The value is a mask with a single bit set for the variant's TC number; for example,
            // TC5 gives 16.
            int subtestid = GetSubTestID(testCase.TestCaseEnum);//Test id for automation - 000002279
            // The wait budget is the per-case constant multiplied by the number of selected test
            // cases.
            int expTimeinSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;  //Time is exagerating for multiple 

            //send the request with subtest id parameter to run single/Multiple Test cases --> See //-- Test cases subtest ID
            ObjComm.startTestCase_MPP((int)MPP_TestcaseID.TD_1_9_6, subtestid, MPP_TestCase_Phase_TPT.RUNTEST, true, pos_id);
            ObjComm.waitforvalidMsgs(10, expTimeinSec, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0)); //Wait for measurement to be completed
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));// Validation
            ObjComm.Stop_Service(testCase.TestId);
            return iret;

        }

        public bool ValidateTest()
        {
            bool iret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the verdict that ValidateSubtest merged into TestResultObject.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no captured helper, no check runs and the test is marked INCOMPLETE.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return iret;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            bool iret = false;
            QITestResult NpassTest = new QITestResult("Validate Npass", 1);
            List<QITestResult> mtestresults = new List<QITestResult>();

            try
            {


                int _AssrtSrchInd = 0;
                //#Step: Get the 128kHz and 360kHz assertion status
                int TestStopInd = QiPktData.tcParams.TestStopInd;
                AssersionMsg _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                bool chkstatus = false;

                // The 128 kHz assertion is checked first, and the ref index carries its position
                // into the 360 kHz search. An early return still records NpassTest in the finally
                // block.
                chkstatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(NpassTest, _128kHzAssertion, ref _AssrtSrchInd, "128kHz", true);
                if (!chkstatus)
                    return iret;
                chkstatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(NpassTest, _360kHzAssertion, ref _AssrtSrchInd, "360kHz", true);
                if (!chkstatus)
                    return iret;

                // Looks for an LI diagnostic message decoded as APPLICATION_CONTROL between the
                // assertion index and TestStopInd. chkstatus reports whether it was found; when it
                // was not, this method sets no PASS or FAIL.
                QIMsg pkt = ObjComm.obj_MPPhelper.ValidatePacket(QiPktData.allmgs, MsgType.LIDiagMessage, (int)MsgDecodedEnum.APPLICATION_CONTROL, 0, NpassTest, _AssrtSrchInd, TestStopInd, out chkstatus);
                if (chkstatus)
                {
                    // The stabilization search starts from this message onward.
                    _AssrtSrchInd = pkt.iMsgInd;
                    AssersionMsg stabilizedAssertion;
                    int iXCEStabilityind = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(_AssrtSrchInd,
                        QiPktData.allmgs, NpassTest, out stabilizedAssertion, TestStopInd, -1, false);


                    // An index of 0 or less means no stabilization was found, and this method then
                    // ends without setting a verdict.
                    if (iXCEStabilityind > 0)
                    {
                        // The stabilizing message supplies the time origin for the packet window.
                        iMsg XCEStabilizedPkt = QiPktData.allmgs[iXCEStabilityind];
                        int Npass = 0;//Number of passes
                        int Npass_m = 0;
                        int Npass_p = 0;

                        
                        // Filters qIMsgs, not allmgs. The window excludes the stabilization time
                        // itself and includes its end, so a packet at origin + 5 is kept and one
                        // exactly at the origin is not.
                        List<QIMsg> ASKPktslist = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.DiscoverySelect
                         && x.dStartTime > XCEStabilizedPkt.dStartTime
                         && x.dStartTime <= (XCEStabilizedPkt.dStartTime + 5));//capture the packets within 5s after stabilization
                        
                        // FindAll returns an empty list when nothing matches, and that case falls
                        // through to the INCOMPLETE branch.
                        if (ASKPktslist != null && ASKPktslist.Count > 0)
                        {
                            //QIPktData contains only id pkts and we filter the packts 
                            StatusWindow.TestCurrentstep = $"Captured {ASKPktslist.Count} ASK packets within 5s";
                            int newsrIndex = 0;//start search Index of list
                            bool userstop = false;

                            EyeResultsLimits MagEyeResults, PhaseEyeResults;
                            // Phase limits are the same for every variant. Magnitude limits depend
                            // on the variant and stay null for an enum outside the L1 and L2
                            // lists.
                            UpdateTestLimits(out PhaseEyeResults, out MagEyeResults);


                            (Npass, Npass_m, Npass_p, userstop) = ObjComm.obj_MPPhelper.UpdateEyeMeasureForQIPkts(mtestresults, ASKPktslist, newsrIndex, MagEyeResults, PhaseEyeResults, true);
                            // After a user stop the result is INCOMPLETE and neither PASS nor FAIL
                            // is set below, but the count description is still written.
                            if (userstop)
                            {
                                NpassTest.UpdateTestDesc("[INC]:User stopped or skipped the test case");
                                NpassTest.UpdateTestResult(TestResult.INCOMPLETE);
                            }
                            int iTotalpkts = ASKPktslist.Count;
                            // Worked example: 10 packets give floor(9.5) = 9, so 9 passes are
                            // needed; 20 packets need 19; a single packet gives floor(0.95) = 0,
                            // which is raised to 1.
                            double limit = Math.Max(Math.Floor(iTotalpkts * 0.95), 1);
                            if (!userstop && Npass >= limit)
                                NpassTest.UpdateTestResult(TestResult.PASS);
                            else if (!userstop)
                                NpassTest.UpdateTestResult(TestResult.FAIL);

                            NpassTest.UpdateTestDesc($"Npass_mag: {Npass_m} \n Npass_phase: {Npass_p} \n Npass = {Npass}, limit[>=max( floor(Ntotal * 95%), 1 )] " +
                                $"\nNtotal = {iTotalpkts}");
                        }
                        else
                        {
                            NpassTest.UpdateTestDesc("[INC]:PRx failed to send ASK packets after stablization for 5 second interval");
                            NpassTest.UpdateTestResult(TestResult.INCOMPLETE);
                        }

                    }


                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateSubtest()" + ex);
            }
            finally
            {
                // NpassTest is merged through UpdateMainTestRes, while the per-packet results are
                // appended directly to testobj.TestList. This runs on every exit, including the
                // early returns.
                List<QITestResult> add = new List<QITestResult>();
                add.Add(NpassTest);
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, add);
                testobj.TestList.AddRange(mtestresults);
            }

            return iret;
        }



        #region Helper Methods

        /// <summary>
        /// Method will set Npass mag limits for eye measurements
        /// </summary>
        private void UpdateTestLimits(out EyeResultsLimits PhaseEyeResults, out EyeResultsLimits MagEyeResults)
        {
            try
            {
                //Phase Limits

                PhaseEyeResults = new EyeResultsLimits(3, 17, false);
                // MagEyeResults starts as null and stays null for any enum not named below, while
                // the phase limit is (3, 17, false) for every variant.
                MagEyeResults = null;
                if (testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC1 ||
                testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC2 ||
                testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC3 ||
                testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC4 ||
                testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC5 ||
                testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC6 ||
                testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC7 ||
                testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC8 ||
                testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC9 ||
                testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC10 ||
                testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC11 ||
                testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC12)
                {
                    // L2 variants TC1 to TC12 use magnitude limits (300, 19, true).
                    MagEyeResults = new EyeResultsLimits(300, 19, true);
                }
                else if (testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L1_TC1 ||
                    testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L1_TC2 ||
                    testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L1_TC3 ||
                    testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L1_TC4 ||
                    testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L1_TC5 ||
                    testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L1_TC6 ||
                    testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L1_TC7 ||
                    testCase.TestCaseEnum == ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L1_TC8)
                {
                    // L1 variants TC1 to TC8 use (300, 16, true); only the second value differs
                    // from the L2 limits.
                    MagEyeResults = new EyeResultsLimits(300, 16, true);
                }
            }
            catch (Exception e)
            {
                // On an exception both outputs are nulled, so each out parameter is assigned on
                // every path.
                PhaseEyeResults = null;
                MagEyeResults = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(e));
            }
        }

        /// <summary>
        /// Maps each variant to a one-hot value. L2 TC1 to TC3 and TC7 to TC9 give 1, and L2 TC4 to
        /// TC6 and TC10 to TC12 give 2. L1 TC1, TC2, TC5 and TC6 give 4, and L1 TC3, TC4, TC7 and
        /// TC8 give 8. Any other enum returns 0.
        /// </summary>
        private int GetPositionId(ComplianceTestEnum testCaseEnum)
        {
            int val = 0;
            switch (testCaseEnum)
            {
                //0001 in binary for ASK pime
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC1:
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC2:
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC3:
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC7:
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC8:
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC9:
                    val = 1;
                    break;
                //0010 in binary for ASK pime
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC4:
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC5:
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC6:
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC10:
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC11:
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L2_TC12:
                    val = 2;
                    break;

                //0100 in binary for ASK pime
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L1_TC1:
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L1_TC2:
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L1_TC5:
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L1_TC6:
                    val = 4;
                    break;


                //01000 in binary for ASK pime
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L1_TC3:
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L1_TC4:
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L1_TC7:
                case ComplianceTestEnum.TD_1_9_6_MPP_PRX_PHY_ASK_MOD_L1_TC8:
                    val = 8;
                    break;

            }
            return val;
        }


        /// <summary>
        /// Get the subtest id for all  test cases steps
        /// </summary>
        private int GetSubTestID(ComplianceTestEnum testCaseEnum)
        {
            int val = 0;
            try
            {
                // The first "_TC" followed by digits in the short name is reduced to its number n,
                // and bit n-1 is set. For example, TC1 gives 1, TC5 gives 16 and TC12 gives 1 <<
                // 11 = 2048.
                string testcase = AppFrameWork.EnumHelper.GetTestCaseShortNameFromEnum(testCaseEnum);//filter step using enum

                string pattern = @"_TC\d+"; //regex expression for "_TC" followed by one or more digit
                string output = string.Empty;
                Match match = Regex.Match(testcase, pattern); //to find a match for the regular expression pattern 
                output = match.Value;
                output = output.Replace("_TC", ""); // replace char to get only the numeric val
                // If the name contains no _TC number, parsing throws; the catch logs the error and
                // 0 is returned.
                int no = int.Parse(output);
                int steppos = no - 1;//pos starts from 1
                val |= 1 << (steppos); // Set the (no-1) bit

            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return val;
        }
        #endregion
    }
}
