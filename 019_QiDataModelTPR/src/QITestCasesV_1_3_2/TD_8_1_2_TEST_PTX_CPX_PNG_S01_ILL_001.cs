/*
 * Runs a power-transfer compliance case in which the tester is set up to send a Control Error
 * packet built from random data. ExecuteTestcase draws one random byte into the payload field,
 * prefixes it with a fixed 3, and starts the case with that byte list and the first argument 2. It
 * then drives the prompt and start steps, waits for the CE status message and stores the captured
 * messages. ValidateTest must come afterwards. It grades the first capture with Validate812,
 * looking for Control_Error in the Echoed_Response state with no specific expected value (-1), or
 * marks FAIL when nothing was captured.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using MsgPhase = AppFrameWork.QIPhaseControl;



namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Framework test case: testCase is set, then ExecuteTestcase and ValidateTest are called in
    /// that order.
    /// </summary>
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_001 : iTestCase
    {
        #region Private
        /// <summary>
        /// Communication object used for every tester call.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Holds the random data drawn for the current run; it starts as an empty list and is
        /// replaced when the case is selected.
        /// </summary>
        private List<byte> payload = new List<byte>();
        #endregion
        #region Public
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion

        /// <constructor>
        /// <b>Type         : TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_001<para> </para></b>
        /// <para>Description  : Constructor of TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_001</para>
        /// </constructor>
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_001()
        {
            // Both collaborators are created here, so the methods use them without null checks.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bReturn = false;


            // The service is bracketed by the test id; Stop_Service runs even for unselected
            // cases.
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {

                // getrandomData(1) supplies the random data for this run.
                payload = ObjComm.objhelper.getrandomData(1);
                List<byte> CE = new List<byte>();
                // CE is a fixed leading 3 followed by the random data: for example, a draw of
                // {0x5A} gives {3, 0x5A}.
                CE.Add(3);
                CE.AddRange(payload);
                // Passes 2 as the first argument, where the EPT cases pass 1, and sends CE as the
                // payload for the L coil compliance power transfer run.
                ObjComm.StartTestCase_V_1_3(2, CoilType.L_CoilType, SectionID.CompliancePowerTransfer, false, true, CE, false, -1);
                // Prompt must precede START.
                ObjComm.Pol_UserInteractions(TestAction.PROMPT, CoilType.L_CoilType, true, true);
                ObjComm.Pol_UserInteractions(TestAction.START, CoilType.L_CoilType, true, true);
                // Waits up to the one-minute parameter for the Control_Error status element;
                // collection follows regardless of the outcome.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Validation reads only the first helper added here.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bReturn;
        }

        public bool ValidateTest()
        {

            bool bReturn = false;

            // With no capture, the else branch records FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                bReturn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Applies the TestResult Validate812 left on the result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bReturn;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bReturn = false;
            try
            {

                QITestResult wake_Power_Cycle = new QITestResult("TD_8_1_2 : Verify CE packet");
                QITestResult t_Terminate = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);

                // -1 is passed as the expected value, and the decode state is Echoed_Response
                // rather than the Packets_Not_Found used by the EPT cases.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Control_Error, -1, MsgDecodedEnum.Echoed_Response, ObjComm);
            }
            catch (Exception ex)
            {
                // Exceptions during validation are logged with the test id and swallowed.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Log, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return bReturn;
        }
        #region StatusMessagesVoid
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // One tracked element, Control_Error, with operator texts for received and not yet
            // received.
            StatusMessageElement element1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Echoed_Response, null);
            element1.strReceivedExpData = "Tester sent CE packet.";
            element1.strNotreceivedExpData = "Tester yet to send CE packet!";
            statusMessageElements.Add(element1);

            return new StatusMessage(statusMessageElements);

        }
        #endregion
    }
}
