/*
 * Runs a 128kHz negotiation-phase test and checks that the PRx asks for 360kHz with an SRQ/freqsel
 * packet before it ends negotiation. ExecuteTestcase stores one captured message set, and
 * ValidateTest hands the first one to ValidateSubtest. ValidateSubtest bounds the search with the
 * 128kHz and 360kHz assertions kept in the set's tcParams. ValPRxSel360kHz then finds the request
 * and reads its operating-frequency field.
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
    /// TD_1_10_2_5_MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC1 test case.
    /// </summary>
    public class TD_1_10_2_5_MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC1 : iTestCase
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
        /// Initializes a new instance of the <see cref="TD_1_10_2_5_MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC1"/> class.
        /// </summary>
        public TD_1_10_2_5_MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC1()
        {
            // Uses the 128kHz negotiation expected-packet list and the Negotiation_Test phase, but
            // does not set MPP_Helper.validateSeqFlow, so that static flag keeps whatever value it
            // had.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            List<PacketDataModel> exppktlst = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForNegPhase_128kHz(false);
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Frequency_128k, Phase_Type.Negotiation_Test, exppktlst, true);
        }

        /// <summary>
        /// Executes the test case.
        /// </summary>
        /// <returns>true/false based on the command execution.</returns>
        public bool ExecuteTestcase()
        {
            bool result = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // With a per-case constant of 20 and 2 selected test cases the wait limit is 40.
            int Timetowait = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;


            // If the test is not selected nothing is stored and ValidateTest reports INCONCLUSIVE;
            // Stop_Service still runs.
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
            // Only the first stored set is checked. Its outcome goes through UpdateMainTestRes and
            // is then reapplied from TestResultObject.TestResult.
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

            // Created before try so finally reports it on every path, including the early return
            // and any exception.
            QITestResult itest1 = new QITestResult("Verify PRx sets SRQ/freqsel to 360kHz", 1);

            try
            {
                // The search starts at 0 and ends at tcParams.TestStopInd. Both indices are passed
                // by ref to CheckForAssertionStatus, which can change them.
                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                bool bRes = false;
                // A false result for the 128kHz assertion ends validation here. The return value
                // of the 360kHz check is not used.
                bRes = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz", true);
                if (!bRes)
                {
                    return result;
                }
                //Step 9
                ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref SpInd, "360kHz", true);
                // StInd and SpInd are passed by value, so the narrowing inside ValPRxSel360kHz
                // does not change them here.
                ValPRxSel360kHz(QiPktData.allmgs, itest1, StInd, SpInd);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
            }
            finally
            {
                //Update the result array
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1 });
            }

            return result;
        }

        /// <summary>
        /// Step 9: first looks for an SRQ with ReqLimReq 0 and, if found, uses its index as the new
        /// end. The SRQ/freqsel with ReqLimReq 240 must therefore come before that terminating
        /// request: with StInd 50 and a 0-valued SRQ at 300, the freqsel is sought between 50 and
        /// 300. The result is PASS only when the freqsel's OperatingFrequency element equals 1
        /// (reported as 360kHz). Any other value, or no freqsel at all, is a FAIL.
        /// </summary>
        private void ValPRxSel360kHz(List<iMsg> ExpPktList, QITestResult itest1, int StInd, int SpInd)
        {
            //Step-9: 			PRx sets SRQ/freqsel to 360kHz

            QIMsgElement SRQ_FreqSel = null;
            QIMsg SRQ_FreqSelPacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(ExpPktList, MsgType.SRQ_FreqSel, MsgDecodedEnum.ReqLimReq, 0, out SRQ_FreqSel, StInd, SpInd, true, MsgCategory.FullCoilDetection);
            // If no 0-valued SRQ is found, SpInd keeps its passed-in value and the freqsel search
            // is not narrowed.
            if (SRQ_FreqSelPacket != null)
            {
                SpInd = SRQ_FreqSelPacket.iMsgInd;
            }


            SRQ_FreqSelPacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(ExpPktList, MsgType.SRQ_FreqSel, MsgDecodedEnum.ReqLimReq, 240, out SRQ_FreqSel, StInd, SpInd, true, MsgCategory.FullCoilDetection);
            if (SRQ_FreqSelPacket != null)
            {
                QIMsgElement MsgElemB1 = SRQ_FreqSelPacket.iMsgElements.GetMsgElement(MsgDecodedEnum.OperatingFrequency);
                if (MsgElemB1.ParamValue == 1)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, SRQ_FreqSelPacket, "PRx sent SRQ/freqsel set to 360kHz B1:b1-b0=1 before the end of negotiation sequence at " + StaticHelpers.FormatTime(SRQ_FreqSelPacket.dStartTime, Units.MILLI));
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc("[FAIL]:PRx failed to send SRQ/freqsel B1:b1-b0=1 before the end of negotiation sequence", -1);
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.FAIL);
                itest1.UpdateTestDesc("[FAIL]:PRx failed to send SRQ/freqsel packet", -1);
            }
        }

    }
}
