/*
 * Runs a negotiation-phase capture at 360kHz and checks that the power receiver sends the GET
 * request for the transmitter's ECAP. Capture follows the same steps as the other negotiation
 * cases: the constructor sets the phase parameters, and ExecuteTestcase stores one
 * QIvalidationhelper. ValidateTest passes that helper to ValidateSubTest. There, the 128kHz and
 * 360kHz assertions fix the start index, and the flow is checked in the window after them. The
 * stop index is then pulled back to the first Ping or Configuration message, so the GET request is
 * searched for only up to that point.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Negotiation_Phase_Test
{
    public class TD_1_10_2_8_MPP_PRX_CPX_NEG_SEQ_GET_TX_ECAP : iTestCase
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
        /// Copied from tcParams inside ValidateSubTest and used only there.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        #endregion

        #region Methods
        public TD_1_10_2_8_MPP_PRX_CPX_NEG_SEQ_GET_TX_ECAP()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();

            // Applied once per instance, before any capture starts.
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.f360kHz, Phase_Type.high90, null, true);
        }
        public bool ExecuteTestcase()
        {
            bool retvalue = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // The wait is multiplied by the number of selected cases, so two selected cases wait
            // twice the constant.
            int Time = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            // If the case is not selected, the list stays empty and ValidateTest marks the result
            // Invalid.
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
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is used, even if more were added.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
        /// Returns false on every path; the outcome is written into testobj through
        /// UpdateMainTestRes in the finally block.
        /// </summary>
        public bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qiData)
        {
            bool retvalue = false;
            QITestResult Negotiateflow = new QITestResult("Verify negotiation flow", 1);
            QITestResult PrxGETTxECAP = new QITestResult("Verify PRx sends a GET request B1:b4-b0=4 (Tx's ECAP)", 2);
            try
            {
                // SpInd starts at the capture's stop index and may be narrowed later; StInd is
                // moved by the assertion checks through ref.
                int StInd = 0, SpInd = qiData.tcParams.TestStopInd;
                _128kHzAssertion = qiData.tcParams._128kHzAssertion;
                _360kHzAssertion = qiData.tcParams._360kHzAssertion;
                bool retval = false;

                retval = ObjComm.obj_MPPhelper.CheckForAssertionStatus(Negotiateflow, _128kHzAssertion, ref StInd, "128kHz", true);
                // Exiting early still runs the finally block, so both sub-results are merged,
                // including the one never evaluated.
                if (!retval)
                    return retvalue;
                retval = ObjComm.obj_MPPhelper.CheckForAssertionStatus(Negotiateflow, _360kHzAssertion, ref StInd, "360kHz", true);
                if (!retval)
                    return retvalue;

                // The exclusive bounds drop the messages at StInd and SpInd themselves.
                List<QIMsg> qIMsgs = qiData.qIMsgs.FindAll(x => x.iMsgInd > StInd && x.iMsgInd < SpInd);

                ObjComm.obj_MPPhelper.ValidateNegotiationflowCheck(Negotiateflow, qIMsgs, false, false);
                // validating PRx transition to Power tranfer
                QIMsg defclient = qIMsgs.Find(x => x.msgType == MsgType.Ping || x.msgType == MsgType.Configuration);
                // Find returns the first match in list order. With TestStopInd 200 and a Ping at
                // index 95, the GET search ends at 95; if neither message type is present, SpInd
                // stays at 200.
                if (defclient != null)
                    SpInd = defclient.iMsgInd;
                // Validate PRx send GET request Tx ECAP
                ObjComm.obj_MPPhelper.ValForNegSeqSRQ_en(PrxGETTxECAP, qiData.allmgs, StInd, SpInd, MsgType.ReceivedPowerPacket, MsgDecodedEnum.Receive_Power,
                    4, MsgCategory.PowerTransmitter, null, MeasurementType_TPT.CommProt);
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex); }
            finally
            {
                // updating to main test result
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { Negotiateflow,PrxGETTxECAP});
            }
            // Also reached after the catch block logs an exception from the try body.
            return retvalue;
        }
        #endregion
    }
}
