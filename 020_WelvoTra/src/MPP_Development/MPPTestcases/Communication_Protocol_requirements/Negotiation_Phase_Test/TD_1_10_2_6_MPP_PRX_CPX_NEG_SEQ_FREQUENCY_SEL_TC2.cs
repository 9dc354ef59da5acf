/*
 * Runs a test in the SRQ_128_Switching_Cycle phase at 128kHz and checks the PRx's exit from 128kHz
 * negotiation. After selecting 360kHz, the PRx must end negotiation with an SRQ and then request a
 * re-ping with an EPT/rep End Power Transfer packet. ExecuteTestcase starts the service, runs the
 * test, waits and stores one captured message set; ValidateTest passes the first set to
 * ValidateSubtest. ValidateSubtest bounds a chain of three packet searches with the assertions and
 * stop index kept in tcParams, each search starting at the packet found before it. One step result
 * is reported in finally.
 */
namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Negotiation_Phase_Test
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using AppFrameWork;
    using QiDataResultsModel;


    /// <summary>
    /// This class implements the validation steps for
    /// TD_1_10_2_6_MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC2 test case.
    /// </summary>
    public class TD_1_10_2_6_MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC2 : iTestCase
    {
        /// <summary>
        /// Tester communication configuration.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Copied from tcParams in ValidateSubtest. The 128kHz assertion is checked against the
        /// start index and the 360kHz assertion against the stop index.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;


        /// <summary>
        /// Gets or sets the test case.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Gets or sets the m_ObjComm.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// gets or sets the QIvalidationhelper class.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TD_1_10_2_6_MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC2"/> class.
        /// </summary>
        public TD_1_10_2_6_MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Passes the SRQ_128_Switching_Cycle phase with no expected-packet list, and leaves
            // MPP_Helper.validateSeqFlow unchanged.
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Frequency_128k, Phase_Type.SRQ_128_Switching_Cycle, null, true);
        }

        /// <summary>
        /// Executes the test case.
        /// </summary>
        /// <returns>true/false based on the command execution.</returns>
        public bool ExecuteTestcase()
        {
            bool result = false;

            // Start_Service and Stop_Service bracket the run; Stop_Service runs whether or not the
            // case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // With a per-case constant of 15 and 4 selected cases the wait limit is 60.
            int Timetowait = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;


            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType couilType = CoilType.Coil_A5;
                ObjComm.startTestCase_MPP(5, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Negotiation_Phase, true, 0);
                ObjComm.waitforvalidMsgs(10, Timetowait, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Negotiation_Phase_Test, couilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return result;
        }

        /// <summary>
        /// Validates the test.
        /// </summary>
        /// <returns>true/false based on the validation.</returns>
        public bool ValidateTest()
        {
            bool result = false;
            // Only the first captured set is validated; with none captured the test is
            // INCONCLUSIVE.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }


            return result;
        }

        /// <summary>
        /// Implements validation steps for the subtest.
        /// </summary>
        /// <param name="testobj">Instance of the subtest to which the test results should be updated.</param>
        /// <param name="QiPktData">Instance of the QIvalidationhelper class contains the sequence of packets for the test case.</param>
        /// <returns>true/false based on the validation.</returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            // One step result covers the freqsel, the terminating SRQ and the EPT/rep. It is made
            // before try so finally reports it on every path.
            QITestResult itest1 = new QITestResult("Verify EPT/rep packet", 1);

            try
            {
                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;
                // IndPingISR keeps the original TestStopInd, because SpInd is passed by ref to the
                // 360kHz check and can be changed there.
                int IndPingISR = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                bool bRes = false;
                // A false result for the 128kHz assertion stops validation here; finally still
                // reports itest1.
                bRes = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz", true);
                if (!bRes)
                {
                    return result;
                }
                //Step 9
                ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref SpInd, "360kHz", false);
                // The freqsel with ReqLimReq 240 is sought from StInd up to IndPingISR rather than
                // SpInd, so a stop index changed by the 360kHz check cannot cut it off. Not
                // finding it is INCONCLUSIVE rather than FAIL.
                QIMsg SRQ_FreqSelPacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SRQ_FreqSel, MsgDecodedEnum.ReqLimReq, 240, out QIMsgElement SRQ_FreqSel, StInd, IndPingISR, true, MsgCategory.FullCoilDetection);

                if (SRQ_FreqSelPacket != null)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, SRQ_FreqSelPacket, "PRx sent SRQ/freqsel set to 360kHz B1:b1-b0=1 at " + StaticHelpers.FormatTime(SRQ_FreqSelPacket.dStartTime, Units.MILLI));

                    StInd = SRQ_FreqSelPacket.iMsgInd;
                    // Example: TestStopInd 400, SpInd left at 150 by the 360kHz check, and the
                    // freqsel found at 200. Since 150 < 200, SpInd goes back to 400.
                    if (SpInd < StInd)
                    {
                        SpInd = IndPingISR;
                    }

                    // The terminating SRQ (value 0) is searched after the freqsel up to SpInd;
                    // if SpInd is earlier than the freqsel, the original stop index is used.
                    SRQ_FreqSelPacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SRQ_FreqSel, MsgDecodedEnum.ReqLimReq, 0, out SRQ_FreqSel, StInd, SpInd, true, MsgCategory.FullCoilDetection);

                    if (SRQ_FreqSelPacket != null)
                    {
                        StInd = SRQ_FreqSelPacket.iMsgInd;
                        itest1.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, SRQ_FreqSelPacket, "PRx terminates negotiation at 128kHz with SRQ/en Packet at " + StaticHelpers.FormatTime(SRQ_FreqSelPacket.dStartTime, Units.MILLI));

                        // The EPT/rep search (EPTREP value 12) begins at the terminating SRQ and
                        // uses the same end, so the re-ping request must come after negotiation
                        // ends. PASS is recorded at each step found, and FAIL is recorded when the
                        // terminating SRQ or the EPT/rep is missing.
                        QIMsg EPTrepPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.End_Power_Transfer, MsgDecodedEnum.EPTREP, 12, out SRQ_FreqSel, StInd, SpInd, true, MsgCategory.FullCoilDetection);
                        if (EPTrepPkt != null)
                        {
                            itest1.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, EPTrepPkt, "PRx requests re-ping using EPT/rep Packet at " + StaticHelpers.FormatTime(EPTrepPkt.dStartTime, Units.MILLI));
                        }
                        else
                        {
                            itest1.UpdateTestResult(TestResult.FAIL);
                            itest1.UpdateTestDesc("[FAIL]:PRx failed to initiate EPT/rep request", -1);
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        itest1.UpdateTestDesc("[FAIL]:PRx failed initiate SRQ/en reqest to end 128kHz negotiation phase", -1);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest1.UpdateTestDesc("[INC]:PRx failed selcted 360kHz from SRQ/freqsel packet", -1);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged with the test id and not rethrown, so ValidateTest carries
                // on and finally still reports itest1.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
            }
            finally
            {
                //Update the result array
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1 });
            }
            return result;
        }

    }
}
