/*
 * Runs an EPT power-transfer compliance case whose payload byte is chosen at random on each run,
 * so the check cannot pass on a fixed value. ExecuteTestcase draws the byte, keeps it in
 * eptRandom, sends a two-byte payload of 2 followed by that byte, drives the prompt and start
 * steps, waits for the EPT status and stores the captured messages. ValidateTest then compares the
 * captured End_Power_Transfer packet against the same stored byte through Validate812. Because of
 * that shared field, ValidateTest is only meaningful after ExecuteTestcase on the same instance.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using MsgPhase = AppFrameWork.QIPhaseControl;



namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// One instance carries one run: the random byte chosen during execution is the value checked
    /// during validation.
    /// </summary>
    class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_301 : iTestCase
    {
        #region Private
        /// <summary>
        /// Tester communication object set in the constructor and used by every step.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets; ExecuteTestcase adds at most one per run.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Random EPT byte, shared between ExecuteTestcase and ValidateTest. It stays 0 if the case
        /// was never executed or not selected.
        /// </summary>
        private byte eptRandom = 0;
        #endregion
        #region Public
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion

        /// <constructor>
        /// <b>Type         : TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_301<para> </para></b>
        /// <para>Description  : Constructor of TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_301</para>
        /// </constructor>
        public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_301()
        {
            // Eager creation lets the methods below use ObjComm and the list directly.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bReturn = false;


            // The service is bracketed by the test id; Stop_Service below runs for selected and
            // unselected cases.
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {

                // Stored in the field rather than a local so ValidateTest can check the packet
                // against the same value.
                eptRandom = ObjComm.objhelper.getEPTRandomPayload();
                List<byte> payload = new List<byte>();
                // The payload is a fixed leading byte followed by the random byte: for example, a
                // draw of 0x25 gives {2, 0x25}.
                payload.Add(2);
                payload.Add(eptRandom);
                // Starts the case on the L coil in the compliance power transfer section with the
                // two-byte payload.
                ObjComm.StartTestCase_V_1_3(1, CoilType.L_CoilType, SectionID.CompliancePowerTransfer, false, true, payload, false, -1);
                // The operator prompt must come before START.
                ObjComm.Pol_UserInteractions(TestAction.PROMPT, CoilType.L_CoilType, true, true);
                ObjComm.Pol_UserInteractions(TestAction.START, CoilType.L_CoilType, true, true);
                // Waits up to the one-minute parameter for the EPT status element and then
                // collects the messages without checking the wait.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only the first helper in the list is ever validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bReturn;
        }

        public bool ValidateTest()
        {

            bool bReturn = false;

            // An empty capture list leads to the FAIL branch.
            if (qIvalidationhelpers.Count > 0)
            {
                bReturn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Applies whatever TestResult Validate812 set on the result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bReturn;
        }

        public bool ValidateTest(QITestResult qITestResult, QIvalidationhelper qIvalidationhelper)
        {
            bool bReturn = false;
            try
            {

                QITestResult wake_Power_Cycle = new QITestResult("TD_8_1_1 : Verify EPT/random packet");
                QITestResult t_Terminate = new QITestResult("TD_8_1_1 : Verify T-terminate", 1);

                // Passes eptRandom as the expected value, so a run that drew 0x25 is graded
                // against 0x25 in the captured End_Power_Transfer packet.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.End_Power_Transfer, eptRandom, MsgDecodedEnum.Packets_Not_Found, ObjComm);

            }
            catch (Exception ex)
            {
                // Failures inside validation are logged with the test id and do not stop the
                // caller.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Log, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return bReturn;
        }
        #region StatusMessagesVoid
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // The only tracked element is End_Power_Transfer; its texts report whether the tester
            // has sent it yet.
            StatusMessageElement element1 = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.Echoed_Response, null);
            element1.strReceivedExpData = "Tester sent EPT packet.";
            element1.strNotreceivedExpData = "Tester yet to send EPT packet!";
            statusMessageElements.Add(element1);

            return new StatusMessage(statusMessageElements);

        }
        #endregion

    }
}
