/*
 * Runs one tester-driven test case: the tester sends a packet, and the messages captured
 * afterwards are checked. ExecuteTestcase opens the service for the test id. When the test is
 * selected, it builds a payload (byte 39 followed by the bytes from getrandomData(2)), starts the
 * test on the primary coil, records two user-interaction steps, waits for the packet listed by
 * AddStatusMsgs and stores a snapshot of the updated messages. ValidateTest must run afterwards,
 * because it reads that stored snapshot and passes it to the shared Validate812 check.
 */
using System;
using System.Collections.Generic;



namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_016 : iTestCase
    {
        #region Constructor Logics /Properties

        /// <summary>
        /// Tester communication object from GetTesterCommCfgObject; every send, wait and validation
        /// call goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Stays null until testCase is set, so the caller must assign it before ExecuteTestcase or
        /// ValidateTest dereference it.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Snapshots appended by ExecuteTestcase; ValidateTest reads only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Replaced on each selected run by the getrandomData result, then copied after the leading
        /// byte into payload1.
        /// </summary>
        private List<byte> payload = new List<byte>();

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_016()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public QiDataResultsModel.TestCaseDetails testCase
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
        #endregion

        #region logic
        /// <summary>
        /// Executes the illegal Auxiliary Data Transport 2 Odd packet testcase
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // The service starts on every call, even for an unselected test; Stop_Service below
            // pairs with it using the same test id string.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // Only a selected test sends anything; otherwise no snapshot is stored and
            // ValidateTest falls back to manual evaluation.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                payload = ObjComm.objhelper.getrandomData(2);

                // The fixed first byte of the sent data, so two bytes from getrandomData give a
                // three-byte payload1.
                byte arg = 39;
                List<byte> payload1 = new List<byte>();
                payload1.Add(arg);
                payload1.AddRange(payload);

                // Starts the test on the primary coil in the OperationalData section, with
                // payload1 as the data to send.
                ObjComm.StartTestCase_V_1_3(2, AppFrameWork.CoilType.Primary, AppFrameWork.SectionID.OperationalData, false, true, payload1, false, -1, true, 0, false, false, -1);
                // The ValidPacketSent step is recorded before the ILLRSP step, both on the primary
                // coil.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.ValidPacketSent, AppFrameWork.CoilType.Primary, true);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.ILLRSP, AppFrameWork.CoilType.Primary, true);
                // Waits for the messages listed by AddStatusMsgs, passing 10, the one-minute delay
                // from QITimingParameters and the current iFWmsupdateCount.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Captures the updated messages right after the wait and stores them as a
                // mandatory, primary-coil snapshot.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.Mandatory, AppFrameWork.CoilType.Primary));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return false;
        }

        /// <summary>
        ///  Validates the illegal Auxiliary Data Transport 2 Odd packet testcase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // The list is empty when ExecuteTestcase ran for an unselected test.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first snapshot is checked, so a repeated ExecuteTestcase on the same
                // instance adds entries that are never validated.
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies whatever TestResult the result object holds once the helper check has
                // run.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Without a capture there is no automatic verdict, so the test is flagged for
                // manual review with a setup hint.
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.MANUAL_EVALUATION_REQUIRED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retval;

        }

        /// <summary>
        /// Validates the received packets snapshot of the illegal Auxiliary Data Transport 2 Odd packet testcase
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// 
        /// <returns></returns>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            var retval = false;
            try
            {
                
                QiDataResultsModel.QITestResult TRType4 = new QiDataResultsModel.QITestResult("TD_8_1_2 : Verify Auxiliary Data Transport 2 Odd packet");
                QiDataResultsModel.QITestResult TRTermination = new QiDataResultsModel.QITestResult("TD_8_1_2 : Verify T-terminate", 1);

                double actualpower = 0;

                // Shared check for this test family, given the snapshot, the test's result object
                // and the same message type that AddStatusMsgs waits for.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, AppFrameWork.MsgType.Auxiliary_Data_Transport_2_Odd, -1,
                    AppFrameWork.MsgDecodedEnum.MANDAORIGNORED, ObjComm: ObjComm);
 
            }
            catch (Exception ex)
            {
                // Any exception from the check is logged with the test id and method name and is
                // not rethrown.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ErrorMsg, testCase.TestId + " --> " + "ValidateTest()" + ex?.ToString());
            }

            return retval;
        }


        /// <summary>
        /// Show Status Message
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusmsgs = new List<StatusMessageElement>();
            // One expected message: the ADT/2o packet, with false, 1 and MANDAORIGNORED passed as
            // given.
            statusmsgs.Add(new StatusMessageElement(AppFrameWork.MsgType.Auxiliary_Data_Transport_2_Odd, false, 1, AppFrameWork.MsgDecodedEnum.MANDAORIGNORED));
            // Index 0 is the element just added, since the list starts empty; these texts cover
            // the received and not-yet-received states.
            statusmsgs[0].strReceivedExpData = "Tester sent ADT/2o packet.";
            statusmsgs[0].strNotreceivedExpData = "Tester yet to send ADT/2o packet!";

            // This StatusMessage is what ExecuteTestcase hands to waitforvalidMsgs.
            return new StatusMessage(statusmsgs, 1);
        }
        #endregion
    }
}
