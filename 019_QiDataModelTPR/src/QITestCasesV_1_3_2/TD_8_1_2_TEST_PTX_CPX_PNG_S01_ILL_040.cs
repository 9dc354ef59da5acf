/*
 * Runs one tester-driven test case: the tester sends a Proprietary/8 packet, and the messages
 * captured afterwards are checked. ExecuteTestcase opens the service for the test id. When the
 * test is selected, it builds the payload from EnumDecodeV_1_3 and UpdatePayload, starts the test
 * on the primary coil, records two user-interaction steps, waits for the packet listed by
 * AddStatusMsgs and stores a snapshot of the updated messages. ValidateTest must come next, since
 * it reads that snapshot and passes it to the shared Validate812 check.
 */
using System;
using System.Collections.Generic;



namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_040 : iTestCase
    {
        #region Constructor Logics /Properties

        /// <summary>
        /// Tester communication object from GetTesterCommCfgObject, used for every send, wait and
        /// check.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Stays null until testCase is assigned, which must happen before either public method
        /// runs.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase; only the first entry is ever validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_040()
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
        /// Executes the illegal Proprietary/8 packet testcase
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // Starts the service on every call; the Stop_Service at the end uses the same test id
            // string.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // An unselected test sends nothing and stores no snapshot, which sends ValidateTest to
            // manual evaluation.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<byte> payload;

                // The leading bytes come from EnumDecodeV_1_3 for TestCase_PPP_8_1_2; the bytes
                // from UpdatePayload(132) follow them in the data sent.
                payload = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.TestCase_PPP_8_1_2);
                payload.AddRange(ObjComm.objhelper.UpdatePayload(132));

                // Starts the test on the primary coil in the OperationalData section with the
                // combined payload.
                ObjComm.StartTestCase_V_1_3(2, AppFrameWork.CoilType.Primary, AppFrameWork.SectionID.OperationalData, false, true, payload, false, -1, true, 0, false, false, -1);
                // ValidPacketSent is recorded first, then ILLRSP, both for the primary coil.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.ValidPacketSent, AppFrameWork.CoilType.Primary, true);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.ILLRSP, AppFrameWork.CoilType.Primary, true);
                // Waits for the Proprietary/8 message described by AddStatusMsgs, with 10, the
                // one-minute delay and the current iFWmsupdateCount.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The updated messages are read right after the wait and kept as a mandatory,
                // primary-coil snapshot.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.Mandatory, AppFrameWork.CoilType.Primary));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return false;
        }

        /// <summary>
        ///  Validates the illegal Proprietary/8 packet testcase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // The list is empty when ExecuteTestcase ran for an unselected test.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first snapshot is checked, so repeated runs on one instance add entries
                // that are never checked.
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the TestResult the result object holds after the helper check.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture there is no automatic verdict, so manual review is requested
                // with a setup hint.
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.MANUAL_EVALUATION_REQUIRED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retval;

        }

        /// <summary>
        /// Validates the received packets snapshot of the illegal Proprietary/8 packet testcase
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
                
                QiDataResultsModel.QITestResult TRType4 = new QiDataResultsModel.QITestResult("TD_8_1_2 : Verify Proprietary/8 packet");
                QiDataResultsModel.QITestResult TRTermination = new QiDataResultsModel.QITestResult("TD_8_1_2 : Verify T-terminate", 1);

                double actualpower = 0; 

                // Shared check given the snapshot, the result object and Proprietary8, the same
                // type AddStatusMsgs waits for.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, AppFrameWork.MsgType.Proprietary8, -1, AppFrameWork.MsgDecodedEnum.MANDAORIGNORED, ObjComm: ObjComm);
 
            }
            catch (Exception ex)
            {
                // An exception from the check is logged with the test id and method name and is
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
            // The single expected message is Proprietary8, with false, 1 and MANDAORIGNORED passed
            // as given.
            statusmsgs.Add(new StatusMessageElement(AppFrameWork.MsgType.Proprietary8, false, 1, AppFrameWork.MsgDecodedEnum.MANDAORIGNORED));
            // Index 0 is the element just added to the empty list; these texts describe the
            // received and not-yet-received states.
            statusmsgs[0].strReceivedExpData = "Tester sent Proprietary/8 packet.";
            statusmsgs[0].strNotreceivedExpData = "Tester yet to send Proprietary/8 packet!";

            // This StatusMessage is what ExecuteTestcase hands to waitforvalidMsgs.
            return new StatusMessage(statusmsgs, 1);
        }
        #endregion
    }
}
