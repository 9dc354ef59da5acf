/*
 * Runs one tester-driven test case: the tester sends a packet, and the messages captured
 * afterwards are checked. ExecuteTestcase opens the service for the test id. When the test is
 * selected, it builds a payload (byte 120 followed by the bytes from getrandomData(7)), starts the
 * test on the primary coil, records two user-interaction steps, waits for the Proprietary/7 packet
 * listed by AddStatusMsgs and stores a snapshot of the updated messages. ValidateTest must run
 * afterwards, because it reads that snapshot and passes it to the shared Validate812 check.
 */
using System;
using System.Collections.Generic;



namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_038 : iTestCase
    {
        #region Constructor Logics /Properties

        /// <summary>
        /// Tester communication object from GetTesterCommCfgObject, used for every send, wait and
        /// validation call.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Null until testCase is assigned; both ExecuteTestcase and ValidateTest dereference it.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase; ValidateTest uses only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Overwritten on each selected run with the getrandomData result, whose bytes are then
        /// copied into payload1.
        /// </summary>
        private List<byte> payload = new List<byte>();

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_038()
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
        /// Executes the illegal Proprietary/7 packet testcase
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // Runs whether or not the test is selected; Stop_Service at the end closes it with the
            // same test id string.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // An unselected test sends nothing and stores no snapshot, which leads ValidateTest to
            // manual evaluation.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                payload = ObjComm.objhelper.getrandomData(7);

                // Fixed first byte of the sent data, so seven bytes from getrandomData give an
                // eight-byte payload1.
                byte arg = 120;
                List<byte> payload1 = new List<byte>();
                payload1.Add(arg);
                payload1.AddRange(payload);

                // Starts the test on the primary coil in the OperationalData section, sending
                // payload1.
                ObjComm.StartTestCase_V_1_3(2, AppFrameWork.CoilType.Primary, AppFrameWork.SectionID.OperationalData, false, true, payload1, false, -1, true, 0, false, false, -1);
                // ValidPacketSent is recorded first, then ILLRSP, both for the primary coil.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.ValidPacketSent, AppFrameWork.CoilType.Primary, true);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.ILLRSP, AppFrameWork.CoilType.Primary, true);
                // Waits for the Proprietary/7 message described by AddStatusMsgs, with 10, the
                // one-minute delay and the current iFWmsupdateCount.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The updated messages are read straight after the wait and kept as a mandatory,
                // primary-coil snapshot.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.Mandatory, AppFrameWork.CoilType.Primary));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return false;
        }

        /// <summary>
        ///  Validates the illegal Proprietary/7 packet testcase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // The list is empty when ExecuteTestcase ran for an unselected test.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first snapshot is checked, so extra runs on the same instance add
                // unchecked entries.
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the TestResult that the result object holds after the helper check.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With nothing captured, the verdict is left to manual review and the description
                // asks for a setup check and rerun.
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.MANUAL_EVALUATION_REQUIRED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retval;

        }

        /// <summary>
        /// Validates the received packets snapshot of the illegal Proprietary/7 packet testcase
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
                
                QiDataResultsModel.QITestResult TRType4 = new QiDataResultsModel.QITestResult("TD_8_1_2 : Verify Proprietary/7 packet");
                QiDataResultsModel.QITestResult TRTermination = new QiDataResultsModel.QITestResult("TD_8_1_2 : Verify T-terminate", 1);

                double actualpower = 0;

                // Shared check given the snapshot, the test's result object and Proprietary7, the
                // same type AddStatusMsgs waits for.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, AppFrameWork.MsgType.Proprietary7, -1, AppFrameWork.MsgDecodedEnum.MANDAORIGNORED, ObjComm: ObjComm);
 
            }
            catch (Exception ex)
            {
                // Exceptions from the check are logged with the test id and method name and are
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
            // The single expected message is Proprietary7, with false, 1 and MANDAORIGNORED passed
            // as given.
            statusmsgs.Add(new StatusMessageElement(AppFrameWork.MsgType.Proprietary7, false, 1, AppFrameWork.MsgDecodedEnum.MANDAORIGNORED));
            // Index 0 is the element just added to the empty list; these texts describe the
            // received and not-yet-received states.
            statusmsgs[0].strReceivedExpData = "Tester sent Proprietary/7 packet.";
            statusmsgs[0].strNotreceivedExpData = "Tester yet to send Proprietary/7 packet!";

            // ExecuteTestcase passes this StatusMessage to waitforvalidMsgs.
            return new StatusMessage(statusmsgs, 1);
        }
        #endregion
    }
}
