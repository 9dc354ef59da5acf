/*
 * Runs one negotiation-phase capture at 360kHz and checks that the power receiver sends its ECAP
 * message in it. The constructor sets the phase sequence parameters. ExecuteTestcase starts the
 * service, drives the MPP sub-test and stores the captured messages as one QIvalidationhelper.
 * ValidateTest passes that helper to ValidateSubtest, which finds the 128kHz and 360kHz
 * assertions, checks the negotiation flow in the message window after them and looks for the ECAP.
 * Both sub-results are merged into the test's result object, so testCase must be set before either
 * public method is called.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Negotiation_Phase_Test
{
    public class TD_1_10_2_7_MPP_PRX_CPX_NEG_SEQ_SEND_RX_ECAP : iTestCase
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
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Filled from tcParams on each ValidateSubtest call and read nowhere else in this class.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        #endregion

        #region Methods
        public TD_1_10_2_7_MPP_PRX_CPX_NEG_SEQ_SEND_RX_ECAP()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();

            // The phase sequence parameters are applied at construction, before ExecuteTestcase
            // starts the service.
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.f360kHz, Phase_Type.high90, null, true);
        }
        public bool ExecuteTestcase()
        {
            bool retvalue = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // The wait grows with the number of selected test cases: with three selected, it is
            // three times the constant.
            int Time = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            // An unselected case adds no helper, so ValidateTest later reports it as Invalid.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.Oval_34XL;
                ObjComm.startTestCase_MPP(7, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Negotiation_Phase, true);
                ObjComm.waitforvalidMsgs(10, Time, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Medium_Power, coilType));
            }

            // Runs whether or not the case was selected, matching the Start_Service call above.
            ObjComm.Stop_Service(testCase.TestId);

            return retvalue;
        }
        public bool ValidateTest()
        {
            bool retvalue = false;
            // Only the first captured helper is validated, and an empty list means nothing was
            // captured.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retvalue;
        }
        /// <summary>
        /// Returns false on every path; the verdict is carried by the two QITestResult entries
        /// merged into testobj.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retvalue = false;
            QITestResult Negotiateflow = new QITestResult("Verify 360kHz Negotiation flow", 1);
            QITestResult PrxsendECAP = new QITestResult("Verify PRx send ECAP at 360kHz", 2);
            try
            {
                // StInd starts at 0 and is passed by ref, so each assertion check can move it
                // before the message window is cut.
                int StInd = 0, SpInd = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                bool retval = false;
                retval = ObjComm.obj_MPPhelper.CheckForAssertionStatus(Negotiateflow, _128kHzAssertion, ref StInd, "128kHz", true);
                // Returning here still runs the finally block, so the failed flow sub-result is
                // still recorded.
                if (!retval)
                    return retvalue;
                retval = ObjComm.obj_MPPhelper.CheckForAssertionStatus(Negotiateflow, _360kHzAssertion, ref StInd, "360kHz", true);
                if (!retval)
                    return retvalue;


                // Both bounds are exclusive: with StInd 40 and SpInd 120, only messages 41 to 119
                // are kept.
                List<QIMsg> qIMsgs = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > StInd && x.iMsgInd < SpInd);

                // The flow check sees only the filtered window, but the ECAP search that follows
                // scans allmgs with the same StInd and SpInd.
                ObjComm.obj_MPPhelper.ValidateNegotiationflowCheck(Negotiateflow, qIMsgs, false, false);

                // Validate PRx sends ECAP at 360kHz                
                ObjComm.obj_MPPhelper.ValForNegSeqSRQ_en(PrxsendECAP, QiPktData.allmgs, StInd, SpInd, MsgType.Extended_Power_Receiver_Capabilities,
                    MsgDecodedEnum.ECAP, -1, MsgCategory.PowerReceiver, null, MeasurementType_TPT.CommProt);
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex); }
            finally
            {
                // updating to main test result
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { Negotiateflow, PrxsendECAP });
            }
            // An exception in the try block is logged rather than rethrown, so control also
            // reaches this line after a failure.
            return retvalue;
        }
        #endregion
    }
}
