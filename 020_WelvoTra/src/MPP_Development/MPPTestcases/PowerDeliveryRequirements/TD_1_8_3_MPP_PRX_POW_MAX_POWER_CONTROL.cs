/*
 * Runs a second MPP power-transfer capture and checks that the PRx limits its rectified power
 * after the negotiable load is applied. ExecuteTestcase captures one message set, and ValidateTest
 * grades only the first one through ValidateSubtest. Validation moves StInd through the ping
 * assertions, control stabilisation, and a first Prect reading taken before the load assertion. It
 * continues through a second stabilisation after that assertion and a second Prect reading, then
 * requires Prect2 <= Prect1 * 1.1. Both sub-results are merged into the main result in a finally
 * block.
 */
using AppFrameWork;
using ElteNor;
using WelvoTra.MPP_Development.MPPTestcases;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcases.PowerDeliveryRequirements
{
    /// <summary>
    /// testCase must be set before ExecuteTestcase or ValidateTest runs, since both dereference it.
    /// </summary>
    public class TD_1_8_3_MPP_PRX_POW_MAX_POWER_CONTROL : iTestCase
    {
        #region Public Memebers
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
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }
        #endregion

        #region Private Memebers
        /// <summary>
        /// Backing fields for the properties; the two assertion fields are filled from tcParams
        /// during validation.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        #endregion
        /// <summary>
        /// enableFWAssertion is static on MPP_Helper, so it stays set after this instance;
        /// isMultipleCondition is not touched here.
        /// </summary>
        public TD_1_8_3_MPP_PRX_POW_MAX_POWER_CONTROL()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            MPP_Helper.enableFWAssertion = true;
        }

        public bool ExecuteTestcase()
        {
            bool flag = false;
            ObjComm.Start_Service(testCase.TestId);
            // The wait limit is the per-case constant times the number of selected test cases, and
            // it is computed even when this case is not selected.
            int dMAX_WAIT_TIME = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            // When not selected, nothing is captured, so ValidateTest finds an empty list and
            // reports INCOMPLETE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType cType = CoilType.ACTIVE;
                ObjComm.startTestCase_MPP(3, MPP_Helper.subTestId,
                      MPP_TestCase_Phase_TPT.power_transfer_phase, true);
                ObjComm.waitforvalidMsgs(10, dMAX_WAIT_TIME, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, cType));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return flag;
        }

        #region Validate
        public bool ValidateTest()
        {
            bool ret = false;
            // Only the first helper is validated; later ones are not looked at.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return ret;
        }

        /// <summary>
        /// itest1 covers stabilisation and itest2 covers the power comparison; a check that is not
        /// reached keeps its sub-result as constructed.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;

            #region local variables
            QITestResult itest1 = new QITestResult("Verify control stabilises", 1); //items of test result
            QITestResult itest2 = new QITestResult("Verify Prect2 <= (Prect1 * 1.1)", 2);
            #endregion
            try
            {
                #region validation

                int StInd = 0;
                // Read before the null check on QiPktData and tcParams; a null there leaves 0 and
                // reaches the INC branch below.
                int stop_index = QiPktData?.tcParams?.TestStopInd ?? 0;

                if (QiPktData != null && QiPktData.tcParams != null)
                {
                    _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                    _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                    bool flg = false;
                    // Each assertion check advances StInd by ref. A missing assertion returns
                    // false at once, while finally still merges the sub-results.
                    flg = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz");
                    if (!flg)
                    {
                        return flag;
                    }
                    flg = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz");
                    if (!flg)
                    {
                        return flag;
                    }
                    // On success, StInd points at the stabilisation index, which is where the
                    // Prect1 search begins.
                    bool isControlStabilized = ValCntrlStabilized(QiPktData.allmgs, itest1, ref StInd, stop_index);
                    if (isControlStabilized)
                    {
                        // Prect1 is searched up to the negotiable-load assertion when that
                        // assertion exists, so it is measured before the load change; without the
                        // assertion the search runs to stop_index.
                        int temp_index = stop_index;
                        AssersionMsg NegoLoadMig = ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(QiPktData.allmgs, MsgType.NEGOTIABLE_LOAD_APPLIED_ASSERTION, StInd, stop_index);
                        if (NegoLoadMig != null)
                        {

                            temp_index = NegoLoadMig.iMsgInd;
                        }
                        bool isPrectReceived;
                        (double Prect1, QIMsg ScePkt) = ObjComm.obj_MPPhelper.GetPRECTTValue(QiPktData.allmgs, ref StInd, temp_index, itest2, isLast: false, out isPrectReceived, "Prect1");

                        if (isPrectReceived)
                        {
                            if (NegoLoadMig != null)
                            {
                                // StInd jumps to the assertion so that the second stabilisation
                                // search starts at the load change.
                                StInd = NegoLoadMig.iMsgInd;
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DispAndLog, "Received voltage change assertion at " + StaticHelpers.FormatTime(NegoLoadMig.dStartTime));
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, NegoLoadMig);
                                int power_limit;
                                AssersionMsg CurrentLimitAss;
                                power_limit = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(StInd, QiPktData.allmgs, itest2, out CurrentLimitAss);
                                // Any non-positive return, including -1, skips Prect2 and leaves
                                // itest2 as the helpers set it.
                                if (power_limit > 0)
                                {
                                    StInd = power_limit;
                                    (double Prect2, _) = ObjComm.obj_MPPhelper.GetPRECTTValue(QiPktData.allmgs, ref StInd, stop_index, itest2, isLast: false, out isPrectReceived, "Prect2");

                                    if (isPrectReceived)
                                    {
                                        VerifyPrect2ValRange(itest2, Prect1, Prect2);
                                    }
                                }

                            }
                            else
                            {
                                itest2.UpdateTestDesc("[INC]:Couldn't capture force response change assertion", -1);
                                itest2.UpdateTestResult(TestResult.INCOMPLETE);
                            }
                        }

                    }
                }
                else
                {
                    // testObj is the same object as testCase, so the main result becomes
                    // INCOMPLETE while the sub-results are still merged in finally.
                    testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testObj.TestResultObject.UpdateTestDesc("[INC]:Couldn't capture the Ping Detected Assertions for 128kHz and 360kHz", -1);
                }
                #endregion

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DispAndLog, testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() {  itest1, itest2 });
            }
            return flag;
        }

        /// <summary>
        /// Applies an inclusive 10% margin: Prect1 of 5 W gives a limit of 5.5 W, so a Prect2 of
        /// 5.5 W passes and 5.6 W fails.
        /// </summary>
        private void VerifyPrect2ValRange(QITestResult itest1, double pCERT1Val, double pCERT2Val)
        {
            double allowableVal = pCERT1Val * 1.1;
            string msgfail = "";
            if (pCERT2Val <= allowableVal)
            {
                itest1.UpdateTestResult(TestResult.PASS);

            }
            else
            {
                itest1.UpdateTestResult(TestResult.FAIL);
                msgfail = "[FAIL]:";
            }
            itest1.UpdateTestDesc(msgfail + "Expected range:Prect2 <= (Prect1 * 1.1) "
                                        + string.Format("\nMeasured Values \nPrect2:{0}W", pCERT2Val) +
                                        string.Format("\nPrect1 * 1.1:{0}W \nPrect1:{1}W", allowableVal, pCERT1Val), -1);
        }


        /// <summary>
        /// Finds a V3 packet through ValidatePacket with ITEST and 0, then an XCE packet after it,
        /// then the stabilisation point, moving StInd at each step. Returns true only when
        /// stabilisation is found before SpInd. When no V3 packet is seen, this method itself
        /// writes nothing to itest1.
        /// </summary>
        private bool ValCntrlStabilized(List<AppFrameWork.iMsg> allmgs, QITestResult itest1, ref int StInd, int SpInd)
        {
            bool flag = false;
            QIMsg pkt;
            bool v3PktRecvd;
            pkt = ObjComm.obj_MPPhelper.ValidatePacket(allmgs, MsgType.V3_Packet, MsgDecodedEnum.ITEST, 00, itest1, StInd, SpInd, out v3PktRecvd);
            if (v3PktRecvd)
            {
                StInd = pkt.iMsgInd;

                QIMsg CEP_XCE_Pkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.CEP_XCE_Packet, StInd, SpInd);
                if (CEP_XCE_Pkt != null)
                {
                    StInd = CEP_XCE_Pkt.iMsgInd;
                    itest1.UpdateTestDesc("System enterted power transfer phase", -1);
                    int stbllize_index;
                    AssersionMsg ChargeAssertion_stable;
                    stbllize_index = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(StInd, allmgs, itest1, out ChargeAssertion_stable, SpInd);
                    if (stbllize_index != -1)
                    {
                        StInd = stbllize_index;
                        flag = true;
                    }
                }
                else
                {
                    // Without an XCE packet, the power transfer phase is taken as not entered and
                    // itest1 becomes INCOMPLETE.
                    itest1.UpdateTestResult(TestResult.INCOMPLETE);
                    itest1.UpdateTestDesc("[INC]:System failed to entert power transfer phase. Couldn't capture XCE packet", -1);
                }
            }

            return flag;
        }


        #endregion
    }
}
