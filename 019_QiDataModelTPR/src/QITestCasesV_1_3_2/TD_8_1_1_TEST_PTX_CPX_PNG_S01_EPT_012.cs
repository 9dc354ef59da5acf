/*
 * Runs the same EPT power-transfer compliance flow as its sibling cases, but the payload comes
 * from the NFC entry of the additional test-case enumeration. ExecuteTestcase starts the service,
 * sends that payload with the case start, drives the prompt and start steps, waits for the EPT
 * status and stores the captured messages. ValidateTest must come afterwards. It passes the first
 * capture to Validate812 with the value 13, or marks FAIL when no capture exists.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using MsgPhase = AppFrameWork.QIPhaseControl;



namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// The framework sets testCase, calls ExecuteTestcase to capture traffic and then ValidateTest
    /// to grade it.
    /// </summary>
    class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_012 : iTestCase
    {
        #region Private
        /// <summary>
        /// Tester communication object the case uses for every service and message call.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and consumed by ValidateTest; it stays empty when the case is
        /// not selected.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Public
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion

        /// <constructor>
        /// <b>Type         : TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_012<para> </para></b>
        /// <para>Description  : Constructor of TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_012</para>
        /// </constructor>
        public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_012()
        {
            // Both collaborators are created up front, so the public methods assume they are
            // non-null.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bReturn = false;

            // Start_Service and Stop_Service bracket the run with the same test id string.
            ObjComm.Start_Service(testCase.TestId.ToString());

            // Only selected cases talk to the tester; otherwise the run just starts and stops the
            // service.
            if (testCase.TestResultObject.m_IsSelected)
            {

                List<byte> payload;
                // Casts the _qiAdditionalTestCaseEnum.NFC member to AdditionalTestcasesEnum_V_1_3
                // by its underlying value, so the two enums have to keep matching numbering for
                // this to select the intended entry.
                payload = ObjComm.EnumDecodeV_1_3((AdditionalTestcasesEnum_V_1_3)(_qiAdditionalTestCaseEnum.NFC), -1);
                // Starts the case on the L coil in the compliance power transfer section with the
                // encoded payload.
                ObjComm.StartTestCase_V_1_3(1, CoilType.L_CoilType, SectionID.CompliancePowerTransfer, false, true, payload, false, -1);
                // Prompt first, then start, matching the order used by the other cases.
                ObjComm.Pol_UserInteractions(TestAction.PROMPT, CoilType.L_CoilType, true, true);
                ObjComm.Pol_UserInteractions(TestAction.START, CoilType.L_CoilType, true, true);
                // Bounded by the one-minute timing parameter; Getupdatedmsgs is read next whatever
                // the wait returned.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));


            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bReturn;
        }

        public bool ValidateTest()
        {

            bool bReturn = false;

            // Guards the index into the first capture below.
            if (qIvalidationhelpers.Count > 0)
            {
                bReturn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the TestResult that Validate812 left on the result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Fallback when there is no capture: FAIL plus a hint to check the setup.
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

                QITestResult wake_Power_Cycle = new QITestResult("TD_8_1_1 : Verify EPT/nfc packet");
                QITestResult t_Terminate = new QITestResult("TD_8_1_1 : Verify T-terminate", 1);



                // Looks for End_Power_Transfer in the capture with the expected value 13 and
                // records the verdict on the test's result object.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.End_Power_Transfer, 13, MsgDecodedEnum.Packets_Not_Found, ObjComm);

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id rather than rethrown, so the caller still
                // receives a bool.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Log, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return bReturn;
        }
        #region StatusMessagesVoid
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // End_Power_Transfer is the one message the wait watches for; the strings are the
            // texts shown to the operator.
            StatusMessageElement element1 = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.Echoed_Response, null);
            element1.strReceivedExpData = "Tester sent EPT packet.";
            element1.strNotreceivedExpData = "Tester yet to send EPT packet!";
            statusMessageElements.Add(element1);

            return new StatusMessage(statusMessageElements);

        }
        #endregion

    }
}
