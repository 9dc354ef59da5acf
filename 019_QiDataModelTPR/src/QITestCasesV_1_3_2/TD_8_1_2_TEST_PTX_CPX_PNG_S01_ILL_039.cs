/*
 * Runs one tester-driven test case: the tester sends an XID packet, and the messages captured
 * afterwards are checked. ExecuteTestcase opens the service for the test id. When the test is
 * selected, it builds the payload from EnumDecodeV_1_3 and UpdatePayload, starts the test on the
 * primary coil, records two user-interaction steps, waits for the packet listed by AddStatusMsgs
 * and stores a snapshot of the updated messages. ValidateTest must follow, since it reads that
 * snapshot and passes it to the shared Validate812 check as an ExtIdentification message.
 */
using System;
using System.Collections.Generic;



namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_039 : iTestCase
    {
        #region Constructor Logics /Properties

        /// <summary>
        /// Tester communication object from GetTesterCommCfgObject; all send, wait and check calls
        /// go through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Null until testCase is assigned, and must be set before either public method runs.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Snapshots added by ExecuteTestcase; ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_039()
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
        /// Executes the illegal XID packet testcase
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // Called even for an unselected test; Stop_Service at the end pairs with it on the
            // same test id string.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // Nothing is sent for an unselected test, so no snapshot is stored and ValidateTest
            // falls back to manual evaluation.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<byte> payload;

                // The leading bytes come from EnumDecodeV_1_3 for TestCase_XID_8_1_2, and the
                // bytes from UpdatePayload(129) are appended after them to form the data sent.
                payload = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.TestCase_XID_8_1_2);
                payload.AddRange(ObjComm.objhelper.UpdatePayload(129));

                // Starts the test on the primary coil in the OperationalData section with the
                // combined payload.
                ObjComm.StartTestCase_V_1_3(2, AppFrameWork.CoilType.Primary, AppFrameWork.SectionID.OperationalData, false, true, payload, false, -1, true, 0, false, false, -1);
                // ValidPacketSent is recorded before ILLRSP, both for the primary coil.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.ValidPacketSent, AppFrameWork.CoilType.Primary, true);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.ILLRSP, AppFrameWork.CoilType.Primary, true); 
                // Waits for the XID message described by AddStatusMsgs, passing 10, the one-minute
                // delay and the current iFWmsupdateCount.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Reads the updated messages right after the wait and stores them as a mandatory,
                // primary-coil snapshot.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.Mandatory, AppFrameWork.CoilType.Primary));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return false;
        }

        /// <summary>
        ///  Validates the illegal XID packet testcase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // The list is empty when ExecuteTestcase ran for an unselected test.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first snapshot is validated, so a second run on the same instance adds
                // an unchecked entry.
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the TestResult held by the result object once the helper check has
                // finished.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Nothing was captured, so the verdict is left to manual review with a setup hint.
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.MANUAL_EVALUATION_REQUIRED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retval;

        }

        /// <summary>
        /// Validates the received packets snapshot of the illegal XID packet testcase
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
                
                QiDataResultsModel.QITestResult TRType4 = new QiDataResultsModel.QITestResult("TD_8_1_2 : Verify Extended identification packet");
                QiDataResultsModel.QITestResult TRTermination = new QiDataResultsModel.QITestResult("TD_8_1_2 : Verify T-terminate", 1);

                double actualpower = 0;

                // Shared check given the snapshot, the result object and ExtIdentification, the
                // same type AddStatusMsgs waits for.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, AppFrameWork.MsgType.ExtIdentification, -1, AppFrameWork.MsgDecodedEnum.MANDAORIGNORED, ObjComm: ObjComm); 
 
            }
            catch (Exception ex)
            {
                // Exceptions from the check are logged with the test id and method name, and are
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
            // The single expected message is ExtIdentification, with false, 1 and MANDAORIGNORED
            // passed as given.
            statusmsgs.Add(new StatusMessageElement(AppFrameWork.MsgType.ExtIdentification, false, 1, AppFrameWork.MsgDecodedEnum.MANDAORIGNORED));
            // Index 0 is the element just added to the empty list; these texts describe the
            // received and not-yet-received states.
            statusmsgs[0].strReceivedExpData = "Tester sent XID packet.";
            statusmsgs[0].strNotreceivedExpData = "Tester yet to send XID packet!";

            // ExecuteTestcase hands this StatusMessage to waitforvalidMsgs.
            return new StatusMessage(statusmsgs, 1);
        }
        #endregion
    }
}
