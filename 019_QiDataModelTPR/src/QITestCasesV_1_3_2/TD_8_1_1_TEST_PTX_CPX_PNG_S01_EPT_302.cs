/*
 * Runs a randomized EPT power-transfer compliance case with the same flow as the case that ends in
 * 301. A byte from getEPTRandomPayload is kept in eptRandom and sent after a fixed leading 2. The
 * case is started on the L coil, the prompt and start steps are driven, and the captured messages
 * are stored once the EPT status wait ends. ValidateTest then grades the first capture with
 * Validate812 against the same stored byte. It therefore depends on ExecuteTestcase having run on
 * this instance, or on the FAIL fallback when nothing was captured.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using MsgPhase = AppFrameWork.QIPhaseControl;



namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Holds state across the two framework calls, so execution and validation have to use the same
    /// instance.
    /// </summary>
    class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_302 : iTestCase
    {
        #region Private
        /// <summary>
        /// Communication object created in the constructor; every tester interaction goes through
        /// it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// List of captured message sets; it is empty until a selected run completes.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// The random byte sent in the payload and later expected in the capture; it defaults to 0.
        /// </summary>
        private byte eptRandom = 0;
        #endregion
        #region Public
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion

        /// <constructor>
        /// <b>Type         : TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_302<para> </para></b>
        /// <para>Description  : Constructor of TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_302</para>
        /// </constructor>
        public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_302()
        {
            // Both members are created here, so neither method guards against null.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bReturn = false;


            // The service name is the test id string, and the same string is used to stop it.
            ObjComm.Start_Service(testCase.TestId.ToString());

            // Unselected cases skip the draw, so eptRandom stays 0 and the list stays empty.
            if (testCase.TestResultObject.m_IsSelected)
            {

                // The value is kept in the field for ValidateTest to use.
                eptRandom = ObjComm.objhelper.getEPTRandomPayload();
                List<byte> payload = new List<byte>();
                // Two bytes in total: the fixed 2, then the drawn value (a draw of 0x07 gives {2,
                // 0x07}).
                payload.Add(2);
                payload.Add(eptRandom);
                // Starts the case on the L coil in the compliance power transfer section with the
                // two-byte payload.
                ObjComm.StartTestCase_V_1_3(1, CoilType.L_CoilType, SectionID.CompliancePowerTransfer, false, true, payload, false, -1);
                // Prompt, then start, as in the other cases in this group.
                ObjComm.Pol_UserInteractions(TestAction.PROMPT, CoilType.L_CoilType, true, true);
                ObjComm.Pol_UserInteractions(TestAction.START, CoilType.L_CoilType, true, true);
                // Bounded by the one-minute timing parameter; the messages are collected
                // afterwards whatever the outcome.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // A second run would append a second helper, but only index 0 is validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bReturn;
        }

        public bool ValidateTest()
        {

            bool bReturn = false;

            // Chooses between grading the capture and recording a setup failure.
            if (qIvalidationhelpers.Count > 0)
            {
                bReturn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result Validate812 left on the result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Recorded when no messages were captured.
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

                // The expected value is the stored random byte, not a constant, so each run is
                // graded against its own draw.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.End_Power_Transfer, eptRandom, MsgDecodedEnum.Packets_Not_Found, ObjComm);

            }
            catch (Exception ex)
            {
                // Logged with the test id; the exception does not reach the caller.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Log, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return bReturn;
        }
        #region StatusMessagesVoid
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // Watches for End_Power_Transfer, and its texts tell the operator whether the tester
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
