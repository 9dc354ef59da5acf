/*
 * Runs a negotiation-phase capture at 360kHz and checks that the power receiver sends the GET
 * request for the transmitter's PLAP. The constructor fixes the phase sequence at 360kHz.
 * ExecuteTestcase captures the messages into one QIvalidationhelper and stops the service.
 * ValidateTest passes that helper to ValidateSubTest. That method moves a start index past the
 * 128kHz and 360kHz assertions and checks the negotiation flow after it. It ends the search window
 * at the first Ping or Configuration message, then searches all messages in that range for the
 * request. Both sub-results are merged into the test result even when a step fails.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Negotiation_Phase_Test
{
    public class TD_1_10_2_9_MPP_PRX_CPX_NEG_SEQ_GET_TX_PLAP: iTestCase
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
        /// Set from tcParams during ValidateSubTest and not read elsewhere.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        #endregion

        #region Methods
        public TD_1_10_2_9_MPP_PRX_CPX_NEG_SEQ_GET_TX_PLAP()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();

            // The phase parameters must be set before ExecuteTestcase runs, so they are applied in
            // the constructor.
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.f360kHz, Phase_Type.high90, null, true);
        }
        public bool ExecuteTestcase()
        {
            bool retvalue = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // The wait scales with the selected case count; four selected cases mean four times
            // the constant.
            int Time = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            // When the case is not selected, no helper is stored and validation reports Invalid.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.Oval_34XL;
                ObjComm.startTestCase_MPP(7, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Negotiation_Phase, true);
                ObjComm.waitforvalidMsgs(10, Time, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Medium_Power, coilType));
            }

            // Runs for selected and unselected cases alike, matching the Start_Service call.
            ObjComm.Stop_Service(testCase.TestId);

            return retvalue;
        }
        public bool ValidateTest()
        {
            bool retvalue = false;
            // Only the helper at index 0 is validated; an empty list is reported as an incomplete
            // capture.
            if (qIvalidationhelpers.Count > 0)
            {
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
        public bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qiData)
        {
            // Both sub-results are created before the try block so that the finally block can
            // always merge them.
            QITestResult Negotiateflow = new QITestResult("Verify 360kHz negotiation flow", 1);
            QITestResult PrxGETTxPLAP = new QITestResult("Verify PRx sends a GET request B1:b4-b0=3 (Tx's PLAP)", 2);

            bool retvalue = false;
            try
            {
                // StInd is passed by ref to both assertion checks, which can move it forward;
                // SpInd starts at the capture's stop index.
                int StInd = 0, SpInd = qiData.tcParams.TestStopInd;
                _128kHzAssertion = qiData.tcParams._128kHzAssertion;
                _360kHzAssertion = qiData.tcParams._360kHzAssertion;
                bool retval = false;

                retval = ObjComm.obj_MPPhelper.CheckForAssertionStatus(Negotiateflow, _128kHzAssertion, ref StInd, "128kHz", true);
                // This early return skips the flow and PLAP checks, but the finally block still
                // records both sub-results.
                if (!retval)
                    return retvalue;
                retval = ObjComm.obj_MPPhelper.CheckForAssertionStatus(Negotiateflow, _360kHzAssertion, ref StInd, "360kHz", true);
                if (!retval)
                    return retvalue;

                // The window excludes both bounds; StInd 10 and SpInd 50 keep messages 11 through
                // 49.
                List<QIMsg> qIMsgs = qiData.qIMsgs.FindAll(x => x.iMsgInd > StInd && x.iMsgInd < SpInd);

                ObjComm.obj_MPPhelper.ValidateNegotiationflowCheck(Negotiateflow, qIMsgs, false, false);

                // validating PRx transition to Power tranfer
                QIMsg defclient = qIMsgs.Find(x => x.msgType == MsgType.Ping || x.msgType == MsgType.Configuration);
                // With a Configuration message at index 72, SpInd becomes 72; with neither type
                // found, it keeps TestStopInd.
                if (defclient != null)
                    SpInd = defclient.iMsgInd;
                // Uses 3, the value named in the PrxGETTxPLAP description, and searches allmgs
                // rather than the filtered list, within StInd and the possibly narrowed SpInd.
                ObjComm.obj_MPPhelper.ValForNegSeqSRQ_en(PrxGETTxPLAP, qiData.allmgs, StInd, SpInd, MsgType.ReceivedPowerPacket, MsgDecodedEnum.Receive_Power,
                    3, MsgCategory.PowerTransmitter, null, MeasurementType_TPT.CommProt);
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex); }
            finally
            {
                // updating to main test result
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { Negotiateflow, PrxGETTxPLAP });
            }
            // Returns false on every path, including after the catch block has logged an
            // exception.
            return retvalue;
        }
        #endregion
    }
}
