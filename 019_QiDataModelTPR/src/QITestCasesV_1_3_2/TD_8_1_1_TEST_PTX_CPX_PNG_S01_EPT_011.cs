/*
 * Runs one tester-driven power-transfer compliance case in which the tester is set up to send an
 * End Power Transfer packet, then judges the captured traffic. ExecuteTestcase must run before
 * ValidateTest: it builds the payload from the EPT entry, starts the case, drives the prompt and
 * start interactions, waits for the EPT status message and stores one QIvalidationhelper of
 * captured messages. ValidateTest reads the first stored helper and hands it to the shared
 * Validate812 check with the value 12. If nothing was captured, for example because the case was
 * not selected, the result becomes FAIL with a rerun hint.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using MsgPhase = AppFrameWork.QIPhaseControl;



namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Test case object the framework fills through testCase and then calls in order:
    /// ExecuteTestcase, then ValidateTest.
    /// </summary>
    class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_011 : iTestCase
    {
        #region Private
        /// <summary>
        /// Tester communication object every step calls; the constructor sets it, and it can be
        /// replaced through ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Capture buffer that ExecuteTestcase fills and ValidateTest reads; it starts empty, so an
        /// unexecuted case fails validation.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Public
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion

        /// <constructor>
        /// <b>Type         : TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_011<para> </para></b>
        /// <para>Description  : Constructor of TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_011</para>
        /// </constructor>
        public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_011()
        {
            // Created eagerly so ExecuteTestcase can call ObjComm without a null check.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bReturn = false;

            // The service is started under the test id and stopped under the same id, whether or
            // not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString());

            // An unselected case only starts and stops the service, leaving the capture list
            // empty.
            if (testCase.TestResultObject.m_IsSelected)
            {

                List<byte> payload;
                // Encodes the EPT additional-test-case entry into the bytes handed to the tester
                // below.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EPT, -1);
                // Starts the case on the L coil in the compliance power transfer section, passing
                // the encoded EPT payload.
                ObjComm.StartTestCase_V_1_3(1, CoilType.L_CoilType, SectionID.CompliancePowerTransfer, false, true, payload, false, -1);
                // PROMPT has to come before START, so the operator is prompted before the tester
                // begins.
                ObjComm.Pol_UserInteractions(TestAction.PROMPT, CoilType.L_CoilType, true, true);
                ObjComm.Pol_UserInteractions(TestAction.START, CoilType.L_CoilType, true, true);
                // Waits up to the one-minute timing parameter for the message that AddStatusMsgs
                // describes; nothing here checks the outcome, and the messages are collected
                // either way.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper is added per run; ValidateTest only reads the first one.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));


            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bReturn;
        }

        public bool ValidateTest()
        {

            bool bReturn = false;

            // An empty list means ExecuteTestcase did not capture anything.
            if (qIvalidationhelpers.Count > 0)
            {
                bReturn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the result object's current TestResult back through UpdateTestResult, so
                // whatever Validate812 recorded is the result that gets applied.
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

                QITestResult wake_Power_Cycle = new QITestResult("TD_8_1_1 : Verify EPT/rep packet");
                QITestResult t_Terminate = new QITestResult("TD_8_1_1 : Verify T-terminate", 1);



                // Validate812 writes its verdict onto the test's result object. It checks the
                // capture for an End_Power_Transfer packet against the value 12, with
                // Packets_Not_Found given as the decode state.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.End_Power_Transfer, 12, MsgDecodedEnum.Packets_Not_Found, ObjComm);

            }
            catch (Exception ex)
            {
                // Any exception is only logged with the test id, and the result object is left as
                // Validate812 last set it.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Log, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return bReturn;
        }
        #region StatusMessagesVoid
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // A single element tracks the End_Power_Transfer message during the wait; its two
            // strings are the operator texts for received and not yet received.
            StatusMessageElement element1 = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.Echoed_Response, null);
            element1.strReceivedExpData = "Tester sent EPT packet.";
            element1.strNotreceivedExpData = "Tester yet to send EPT packet!";
            statusMessageElements.Add(element1);

            // Wrapped in a new StatusMessage on every call, so each wait gets a fresh list.
            return new StatusMessage(statusMessageElements);

        }
        #endregion

    }
}
