/*
 * Runs a foreign-object-detection capture for a PRx placed over a 1 mm spacer, then grades it from
 * the recorded packets. ExecuteTestcase prompts the operator, drives the tester through the FOD
 * phase and stores the captured messages in qIvalidationhelpers. ValidateTest then hands the first
 * stored capture to ValidateSubtest. ValidateSubtest checks the 128kHz and 360kHz assertions, then
 * branches on the cloak check. If no SRQ is found, or a QIEPT_MPTPT_REQ_BACK_PWR packet follows
 * it, only the cloak result is reported. Otherwise it checks, in order, the ECAP negotiation, the
 * signal packet, control stabilisation and the PLA-based power loss, each step moving a shared
 * start index forward. The sub-results are merged in a finally block, so they are reported even
 * after an early return or an exception.
 */
using System;
using System.Collections.Generic;

using ElteNor;
using TelbeTix;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;

namespace WelvoTra.MPP_Development.MPPTestcasesV2_1.FOD_Requirements
{
   /// <summary>
   /// Holds one capture per run in qIvalidationhelpers. ExecuteTestcase has to run before
   /// ValidateTest; otherwise ValidateTest finds the list empty and marks the test INCOMPLETE.
   /// </summary>
   internal class TD_12_2_5_MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_SS : iTestCase
    {

        #region [Members]
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Filled from the capture's tcParams during ValidateSubtest. These are the firmware
        /// assertions that must pass before any packet check runs.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;

        #endregion
        #region Constructor
        /// <summary>Initializes a new instance of the <see cref="TD_12_2_5_MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_SS"/> class.</summary>
        public TD_12_2_5_MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_SS()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // These MPP_Helper values are class-level state, so they stay set for whatever test
            // runs after this object is built. The magnetic-cover test's constructor sets
            // isMultipleCondition back to false.
            MPP_Helper.isMultipleCondition = true;
            MPP_Helper.enableFWAssertion = true;
        }
        #endregion

        #region ITestKernel Members

        /// <summary>Gets or sets the test case.</summary>
        /// <value>The test case.</value>
        public TestCaseDetails testCase { get { return this.testObj; } set { this.testObj = value; } }
        /// <summary>Gets or sets the object comm.</summary>
        /// <value>The object comm.</value>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>Gets or Sets the IValidation QiMsg packets.</summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return this._qivalidation; } set { this._qivalidation = value; } }

        /// <summary>Executes the testcase.</summary>
        /// <returns>true if execution completed successfully otherwise false</returns>
        public bool ExecuteTestcase()
        {
            bool retVal = false;

            // The prompt is shown before Start_Service, so the spacer instruction comes before any
            // capture begins.
            FWAppObj.FWHost.ShowMessage("Use a 1 mm spacer between the TPT and MC-PRx product combination.", null,
                MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                MessageBoxOptions.DefaultDesktopOnly);

            ObjComm.Start_Service(testCase.TestId, null);
            // The coil type is fixed here instead of being read from the test result object, so
            // every capture of this test is tagged SmallSpl25Coil.
            CoilType coilType = CoilType.SmallSpl25Coil;
            // The wait scales with the number of selected test cases. For example, with three
            // selected the timeout is three times
            // TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC.
            int TIMEOUT = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            ObjComm.startTestCase_MPP(5, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.FODPhase, false);

            ObjComm.waitforvalidMsgs(10, TIMEOUT, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // Messages are fetched only after the wait returns, and the new helper is appended to
            // the list. ValidateTest grades only the capture at index 0.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotSpecified, coilType));

            ObjComm.Stop_Service(testCase.TestId);
            // Returns false on every path; the outcome is carried by the captured messages and
            // later by testCase.TestResultObject.
            return retVal;

        }

        /// <summary>Validats the test.</summary>
        /// <returns>Compliance Validation Result.</returns>
        public bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubtest writes its verdict into TestResultObject through
                // UpdateMainTestRes, and the next line re-applies that stored result.
                ValidateSubtest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun.", -1);
            }


            return retVal;
        }
        /// <summary>
        /// Validates the TestXX subtest.
        /// </summary>
        /// <param name="testobj">The testobj.</param>
        /// <param name="QiPktData">The qi PKT data.</param>
        /// <returns>a bool</returns>

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            // The first three results are reported together on the power-transfer path. The fourth
            // is reported alone when the cloak branch ends the test.
            QITestResult itest1 = new QITestResult("Verify Negotiable Load Power configured in Tx ECAP", 1);
            QITestResult itest2 = new QITestResult("Verify control stabilizes", 2);
            QITestResult itest3 = new QITestResult("Verify PFO losses is within range", 3);
            QITestResult clockPktRec = new QITestResult("Verify PRx enters cloak mode", 4);
            // Becomes true only when CheckforCloakPkt returns false. The finally block uses it to
            // choose which sub-results to report.
            bool flag = false;

            try
            {
                bool rectFlag = false;
                int AssertStIndex = 0;
                int StopInd = QiPktData.tcParams.TestStopInd;

                // GetTargetLoadPower returns a fraction of the maximum power. For
                // TestBa_12_2_5_1_2 it returns 0.33, so negoPwr becomes 0.33 ×
                // QIHelper.maxPower_MPTPT. An unmapped enum returns -1, which gives a negative
                // negoPwr.
                double ExpectedOperPower = GetTargetLoadPower(testCase.TestCaseEnum);
              
                double negoPwr = ExpectedOperPower * QIHelper.maxPower_MPTPT;

                int sIndex, endIndex;
                // sIndex starts at 0 and is moved forward by each step: the assertion checks, the
                // ECAP check, the signal packet and control stabilisation. Every later search
                // therefore starts where the previous one matched, while endIndex stays fixed at
                // TestStopInd.
                sIndex = AssertStIndex;
                endIndex = StopInd;

                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                bool flag1 = false;
             

                // Both assertion checks write into itest1 and advance sIndex by ref. A failure
                // returns at once, and the finally block still reports itest1 to itest3.
                flag1 = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion,ref sIndex, "128kHz", true);
                if (!flag1)
                    return retVal;

                flag1 = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref sIndex, "360kHz", true);
                if (!flag1)
                    return retVal;


                // CheckforCloakPkt takes sIndex by value, so its own index changes do not reach
                // this method. A true result means the SRQ was found with no
                // QIEPT_MPTPT_REQ_BACK_PWR packet after it, so the power-transfer checks run.
                rectFlag = CheckforCloakPkt(QiPktData, clockPktRec,sIndex, endIndex);
                if (rectFlag)
                {
                    // Compares the negotiated load in the ECAP packet with negoPwr and
                    // maxPower_MPTPT, and records the outcome in itest1. Success is reported
                    // through flag1, and sIndex is moved past the packet.
                    ObjComm.obj_MPPhelper.ValNegoLoadInEacpPkt(ref sIndex, endIndex, QiPktData.allmgs, negoPwr, ElteNor.QIHelper.maxPower_MPTPT,itest1, out flag1);
                    if(flag1)
                    { 
                        // The QIEPT_MPTPT_SIGNAL packet is searched for only after the ECAP
                        // position. Finding it counts as entry into power transfer, and later
                        // searches start from its index.
                        var signalPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.QIEPT_MPTPT_SIGNAL, sIndex, endIndex);
                        if (signalPkt != null)
                        {
                            sIndex = signalPkt.iMsgInd;
                            AssersionMsg xceStabilize;
                            itest1.UpdateTestDesc("System enterted power transfer phase", -1);
                            // Returns the index where control stabilised, or -1. On -1 the loss
                            // check is skipped and itest3 keeps its initial state.
                            int xceIndex = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(sIndex, QiPktData.allmgs, itest2, out xceStabilize, endIndex,-1,false);
                            if (xceIndex != -1)
                            {
                                sIndex = xceIndex;
                                double pFOLossAvg;
                                // VerifyPFORange runs only when ten PLA packets with a
                                // received-power value were counted. Otherwise itest3 keeps
                                // whatever RecordPLAAndPFOLoss recorded.
                                rectFlag = RecordPLAAndPFOLoss(sIndex, endIndex, QiPktData, itest3, out pFOLossAvg);
                                if (rectFlag)
                                    VerifyPFORange(pFOLossAvg,itest3);
                            }
                        }
                        else
                        {
                            itest1.UpdateTestResult(TestResult.INCOMPLETE);
                            itest1.UpdateTestDesc("[INC]:System failed to entert power transfer phase. Couldn't capture XCE packet", -1);
                        }

                    }
                }
                else
                {
                    // This is the cloak branch: either the SRQ was missing (cloak FAIL) or the PRx
                    // cloaked (cloak PASS). In both cases only clockPktRec is reported.
                    flag = true;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, and the finally block still merges
                // whatever the sub-results hold at that point.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                List<QITestResult> Items = new List<QITestResult> { clockPktRec };
                
                // flag is false on every path except the cloak branch, including early returns and
                // exceptions, so those paths report the three power-transfer results.
                if (!flag)
                {
                    Items = new List<QITestResult> { itest1, itest2, itest3 };
                }
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, Items);

            }
            return retVal;
        }

        /// <summary>Checks for Clock mode PKT.</summary>
        /// <param name="QiPktData">The qi PKT data.</param>
        /// <param name="clockPktRec">The clock PKT rec.</param>
        /// <param name="StInd">The st ind.</param>
        /// <param name="SpInd">The sp ind.</param>
        /// <returns>a bool</returns>
        private bool CheckforCloakPkt(QIvalidationhelper QiPktData, QITestResult clockPktRec, int StInd, int SpInd)
        {
            // Returns true only when the SRQ packet is found and no QIEPT_MPTPT_REQ_BACK_PWR data
            // packet follows it inside the window. Both other outcomes set clockPktRec and return
            // false.
            bool skipTest = false;

            QIMsg queMsg;
            QIMsgElement signalMsgElement;
            // Searches allmgs, between StInd and SpInd, for a QIEPT_MPTPT_SRQ packet whose
            // SignalValue element matches the given value.
            queMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.QIEPT_MPTPT_SRQ, MsgDecodedEnum.SignalValue, 00, out signalMsgElement, StInd, SpInd);
            if (queMsg != null)
            {
                // StInd is moved to the SRQ position so the follow-up search accepts only packets
                // after it. Both window bounds are exclusive.
                StInd = queMsg.iMsgInd;
                
                // This search uses qIMsgs rather than allmgs and also requires
                // MsgCategory.QI_DATA_MSG. The first match in list order is used.
                QIMsg rectPKt = QiPktData.qIMsgs.Find(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgType == MsgType.QIEPT_MPTPT_REQ_BACK_PWR && x.msgCategory == MsgCategory.QI_DATA_MSG);
                if ((rectPKt == null))
                {
                    skipTest = true;
                }
                else
                {
                    clockPktRec.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(clockPktRec, rectPKt, $"PRx enters cloak mode at {rectPKt.dStartTime}s");
                }
               
            }
            else
            {
                clockPktRec.UpdateTestResult(TestResult.FAIL);
                clockPktRec.UpdateTestDesc("[FAIL]:Couldn't capture SRQ/en packet" , -1);
            }


            return skipTest;
        }

        /// <summary>
        /// Records the PLA.
        /// </summary>
        /// <param name="stInd">The st ind.</param>
        /// <param name="spInd">The sp ind.</param>
        /// <param name="qiPktData">The qi PKT data.</param>
        /// <param name="itest3">The itest3.</param>
        public bool RecordPLAAndPFOLoss(int stInd, int spInd, QIvalidationhelper qiPktData, QITestResult itest3,out double PFOLossAvg)
        {
            // Returns true only when ten PLA packets carrying a Received_Power_Value element were
            // processed. PFOLossAvg is in milliwatts, and it is 0 when no PinTx value was read.
            PFOLossAvg = 0;
            double totalRcptPwr = 0, pinTxAvg = 0, totalPFOloss = 0, RcvPwrFrmPLAPkt = 0, totalPinTxPwr = 0;

            // Get the PLA packets
            List<QIMsg> PLAPkts = qiPktData.qIMsgs.FindAll(x => x.iMsgInd > stInd && x.iMsgInd < spInd && x.msgType == MsgType.QIEPT_MPTPT_PLA) ?? new List<QIMsg>();
            // pLCounter counts PLA packets that have a received-power element. pfoCounter counts
            // only those that also gave a PinTx value, so the two averages can have different
            // denominators.
            int pLCounter = 0;
            int pfoCounter = 0;
            // Fewer than ten PLA packets marks itest3 INCOMPLETE, but the loop below still
            // averages whatever packets exist.
            if (PLAPkts.Count < 10)
            {
                itest3.UpdateTestResult(TestResult.INCOMPLETE);
                itest3.UpdateTestDesc($"[INC]:Couldn't capture 10 PLA packets. Obtained {PLAPkts.Count} PLA packets", -1);
            }
            else
            {
                itest3.UpdateTestDesc($"Received 10 PLA packets", -1);
            }


            bool flag = false;
            try
            {
                for (int iCount = 0; iCount < PLAPkts.Count; iCount++)
                {
                    // Each PLA packet's assertion is searched for between that packet and the next
                    // PLA packet, or spInd for the last one.
                    int stopInd = spInd;
                    QIMsg plaPkt = PLAPkts[iCount];
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, plaPkt);
                    QIMsgElement receivedPwrEle = plaPkt.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Received_Power_Value);
                    if (receivedPwrEle != null)
                    {
                       
                        pLCounter++;
                        RcvPwrFrmPLAPkt += receivedPwrEle.DecodedVal;
                        //validate the next PLA / XCE pkt ind is greater than curr PKT
                        int startInd = plaPkt.iMsgInd;
                        if ((iCount + 1) < PLAPkts.Count)
                            stopInd = PLAPkts[iCount + 1].iMsgInd;

                        // The first M_Auth_Assertion in that window is taken as this PLA packet's
                        // loss assertion. Its PinTxPower element supplies the transmitted power.
                        AssersionMsg mplaLossAssertion = qiPktData.FWassersionMsgs.Find(x => x.iMsgInd > startInd && x.iMsgInd < stopInd && x.msgType == MsgType.M_Auth_Assertion);
                        if (mplaLossAssertion != null)
                        {
                            var decodedVal = ObjComm.obj_MPPhelper.GetAssrtEleDecodedVal(mplaLossAssertion.assertionMsgElements, MsgDecodedEnum.PinTxPower);
                            double tempFiled = decodedVal.Item1;
                            var valFlag = decodedVal.Item2;
                            // Item2 reports whether PinTx was decoded. Without it, the packet adds
                            // only to the received-power sum, and itest3 is marked INCOMPLETE.
                            if (valFlag)
                            {
                                pinTxAvg = tempFiled;
                                totalPinTxPwr += pinTxAvg;
                                pfoCounter++;
                                // Loss is calculated per packet in watts. Only packets with a PinTx
                                // value count toward pfoCounter, which divides the loss and PinTx
                                // sums.
                                totalPFOloss += (pinTxAvg - receivedPwrEle.DecodedVal);
                            }
                            else
                            {
                                itest3.UpdateTestResult(TestResult.INCOMPLETE);
                                itest3.UpdateTestDesc($"[INC]:Couldn't measure PinTx power at {mplaLossAssertion.dStartTime}", -1);
                            }

                        }
                        else
                        {
                            itest3.UpdateTestResult(TestResult.INCOMPLETE);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, plaPkt, "[INC]:Couldn't capture MPLA Loss assertion for PLA packet at " + StaticHelpers.FormatTime(plaPkt.dStartTime, Units.MILLI));
                        }
                    }
                    // pLCounter only changes inside the received-power branch, so the loop stops
                    // after the tenth usable PLA packet even if more were captured.
                    if (pLCounter == 10)
                    {
                        flag = true;
                        break;
                    }
                }

                if (pLCounter > 0)
                {
                    // Example: two packets with PinTx 5.2 W and received power 5.0 W give
                    // totalPFOloss 0.4. Dividing by pfoCounter 2 gives 0.2 W, and multiplying by
                    // 1000 gives 200 mW.
                    PFOLossAvg = pfoCounter > 0 ? (totalPFOloss / pfoCounter)*1000 : 0;
                    // Received power is averaged over pLCounter, which exceeds pfoCounter whenever
                    // some PinTx values were missing.
                    totalRcptPwr = RcvPwrFrmPLAPkt / pLCounter;
                    pinTxAvg = pfoCounter > 0 ? totalPinTxPwr / pfoCounter : 0;

                }
                // Sets Pass only if no Incomplete was recorded above. VerifyPFORange then
                // decides the final verdict.
                if (itest3.TestResult != TestResult.INCOMPLETE)
                    itest3.UpdateTestResult(TestResult.PASS);
                // The summary is written whether or not ten packets were found. Without any usable
                // packet the averages stay 0.
                itest3.UpdateTestDesc($"Measured average PinTx:{pinTxAvg}W" +
                    $" \nAvg received power {totalRcptPwr}W" +
                    $" \nAvg PFO Loss:{PFOLossAvg}mW",-1);
            }
            catch (Exception ex)
            {
                // After an exception the method returns false, so the caller does not run
                // VerifyPFORange.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
            return flag;

        }

        /// <summary>
        /// Verifies the PFO range.
        /// </summary>
        /// <param name="pFOLossAvg">The p FO loss avg.</param>
        /// <param name="itest3">The itest3.</param>
        private void VerifyPFORange(double pFOLossAvg, QITestResult itest3)
        {

            // The bound is strictly greater than zero. An average of exactly 0, which also results
            // when no PinTx value was read, fails. A negative loss, where received power exceeded
            // PinTx, also fails.
            if (pFOLossAvg > 0)
            {
                itest3.UpdateTestResult(TestResult.PASS);
                itest3.UpdateTestDesc("PFO losses is greater than 0mW", -1);
            }
            else
            {
                itest3.UpdateTestResult(TestResult.FAIL);
                itest3.UpdateTestDesc("[FAIL]:PFO losses is not greater than 0mW", -1);
            }
        }

        /// <summary>Gets the target load power.</summary>
        /// <param name="testEnum">The test enum.</param>
        /// <returns>System.Double.</returns>
        private double GetTargetLoadPower(ComplianceTestEnum testEnum)
        {         
            // flag records whether the enum matched a case. Each group of four enums shares one
            // fraction, with the 11_x and 12_x variants of the same suffix giving the same value.
            bool flag = false;
            double ret = 0.0;
            ///Target load power for 128kHz
            switch (testEnum)
            {
                ///128khz SplAA9
                case ComplianceTestEnum.TestBa_11_2_3_1_1:
                case ComplianceTestEnum.TestBa_11_4_3_1_1:
                case ComplianceTestEnum.TestBa_12_2_5_1_1:
                case ComplianceTestEnum.TestBa_12_4_3_1_1:
                    flag = true;
                    ret = 0.5;
                    break;
                ///128khz SplAA11
                case ComplianceTestEnum.TestBa_11_2_3_1_2:
                case ComplianceTestEnum.TestBa_11_4_3_1_2:
                case ComplianceTestEnum.TestBa_12_2_5_1_2:
                case ComplianceTestEnum.TestBa_12_4_3_1_2:
                    flag = true;
                    ret = 0.33;
                    break;
                ///128khz SplAA13
                case ComplianceTestEnum.TestBa_11_2_3_1_3:
                case ComplianceTestEnum.TestBa_11_4_3_1_3:
                case ComplianceTestEnum.TestBa_12_2_5_1_3:
                case ComplianceTestEnum.TestBa_12_4_3_1_3:
                    flag = true;
                    ret = 0.25;
                    break;
                ///128khz SplAA15
                case ComplianceTestEnum.TestBa_11_2_3_1_4:
                case ComplianceTestEnum.TestBa_11_4_3_1_4:
                case ComplianceTestEnum.TestBa_12_2_5_1_4:
                case ComplianceTestEnum.TestBa_12_4_3_1_4:
                    flag = true;
                    ret = 0.15;
                    break;

                default:
                    // Unmapped enums return -1, and a note is added to the test description below.
                    ret = -1;
                        break;
            }
            if (!flag)
            {
                testCase.TestResultObject.UpdateTestDesc("Target power load value is not updated", -1);
            }
            return ret;

        }
        #endregion
    }
}
