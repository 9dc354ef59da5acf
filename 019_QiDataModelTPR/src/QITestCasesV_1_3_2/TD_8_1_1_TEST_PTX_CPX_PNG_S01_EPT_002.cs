/*
 * Drives one TD_8_1_1 run on the primary PTx coil with the CAPABILITIES_FEATURE payload, then
 * checks the captured traffic for the end-power-transfer packet. ExecuteTestcase opens the
 * service. For a selected case only, it encodes the feature, starts the case, prompts remove then
 * place, waits for the AddStatusMsgs status list, and stores the captured messages. ValidateTest
 * relies on that stored data. It passes the first helper to Validate812 or reports
 * CouldntDetermine when the list is empty. The service is closed at the end of ExecuteTestcase on
 * the unselected path as well.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Integration of capabilities feature in to TD_8_1_1 (1.3)
    /// </summary>
    class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_002 : iTestCase
    {
        #region Fields
     
        /// <summary>
        /// Obtained in the constructor from GetTesterCommCfgObject; the property setter lets a
        /// caller swap it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Null until testCase is assigned; both public entry points dereference it, so assignment
        /// must come first.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// One entry is added per selected ExecuteTestcase run, and only the entry at index 0 is
        /// ever validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion
        #region Constructors
        /// <summary>
        /// Class Constructor
        /// </summary>
        public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region PublicMethods
        /// <summary>
        /// Execute Method(abstract) implementation
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // Opened ahead of the selection check and closed at the end of the method, whether or
            // not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payloadDatabytes = new List<byte>();
              
                // The placeholder list is replaced by the bytes encoded from CAPABILITIES_FEATURE,
                // which become the payload for the case start.
                payloadDatabytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CAPABILITIES_FEATURE);

                ObjComm.StartTestCase_V_1_3(1, CoilType.Primary_Cell_PTx, SectionID.TPR_4_CPX_PNG_SXF, false, true, payloadDatabytes);
                // The user is prompted to take the receiver off and put it back, in that order,
                // after the case has been started.
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Primary_Cell_PTx, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Primary_Cell_PTx, true, true, false);
             ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages, the default subtest value and the PTx coil are bundled as
                // the input for ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.Primary_Cell_PTx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return result;
        }
        /// <summary>
        /// ValidateTest
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retVal = false;
            // With nothing captured there is nothing to check, so the result becomes
            // CouldntDetermine with a hint to verify the setup.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Pushes the TestResult left by the detailed check back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.CouldntDetermine);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retVal;
        }
        /// <summary>
        /// Validate Test
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult ReplyToPingTest = new QITestResult("TD_8_1_1 : Verify EPT/CC packet");
                QITestResult ReceiverResetRequestTest = new QITestResult("TD_8_1_1 : Verify T-terminate",2);
                // The subcode is the enum distance from EPT_PWR_SUBCODE_00 to
                // CAPABILITIES_FEATURE; for example, members valued 6 and 3 would give 3. Results
                // land on testCase.TestResultObject, the same object the wrapper passes as qITest.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.End_Power_Transfer, (int)(AdditionalTestcasesEnum_V_1_3.CAPABILITIES_FEATURE)- (int)(AdditionalTestcasesEnum_V_1_3.EPT_PWR_SUBCODE_00), MsgDecodedEnum.EPT_CANCEL,ObjComm);

            }
            catch (Exception ex)
            {
                // Any exception is written to the debug log with the test id and not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> " + "ValidateTest()" + ex);
            }
            return retVal;
        }
        #endregion

        #region PrivateMethods

        /// <summary>
        /// Add status msgs
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> retVal = new List<StatusMessageElement>();
            // The single expected element is an End_Power_Transfer message tagged with
            // TA_TO_FILTER_WRITE_CODE. The strings below are the texts shown when it is received
            // and when it is not.
            StatusMessageElement TesterResetRequest = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.TA_TO_FILTER_WRITE_CODE);
            TesterResetRequest.strReceivedExpData = "Tester sent EPT packet.";
            TesterResetRequest.strNotreceivedExpData = "Tester yet to send EPT packet!";
            retVal.Add(TesterResetRequest);
            // The list of one element is wrapped in the StatusMessage consumed by
            // waitforvalidMsgs.
            return new StatusMessage(retVal, 1);
        }
        #endregion
    }
}
