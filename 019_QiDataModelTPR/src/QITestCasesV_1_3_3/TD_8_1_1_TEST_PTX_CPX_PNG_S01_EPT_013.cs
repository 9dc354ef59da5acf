/*
 * Runs the EPT check directly against the tester instead of delegating. While the tester service
 * is running, ExecuteTestcase (only when the test is selected) starts a TX1 test in the decoded
 * band, applies and then removes a load, and waits for the EPT status set built by AddStatusMsgs.
 * It then stores the captured messages as one validation helper. ValidateTest checks the first
 * helper through the two-argument overload, which has the shared helper verify a T_TERMINATE
 * value. If nothing was captured, it marks the test failed instead.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_013 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// /Reference to QI communication library object
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_013()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #region TestExecution Section
        /// <summary>
        /// This function is used to execute the test
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bStatus = false;
            // The service is started and stopped even when the test is not selected; in that case
            // no helper is added, and ValidateTest takes the failure branch.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> frq_band = new List<byte>();
                // The empty list created above is replaced by the bytes that EnumDecodeV_1_3
                // returns for this band.
                frq_band = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.BW526_100k_149k_C7);
                // TX1 is also used by both load actions and by the validation helper below, so
                // changing the coil here means changing it in all three places.
                ObjComm.StartTestCase_V_1_3(1, CoilType.TX1, SectionID.TEST_PTX_CPX_PNG_S01, false, true, frq_band);
                ObjComm.Pol_UserInteractions(TestAction.Apply_Load, CoilType.TX1);
                // The load is applied, held for the WaitFor(500) pause, and removed before the
                // message wait begins.
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.Remove_Load, CoilType.TX1);
                // This waits until AddStatusMsgs' single element is satisfied, meaning the tester
                // has sent an EPT packet, bounded by the _1_MinutesDelay timing parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay,
                                                              ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Each execution appends one helper, but ValidateTest reads only index 0, so
                // running this object again does not change what gets validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                    ComplianceSubtestEnum.NONE, CoilType.TX1));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bStatus;
        }
        #endregion

        #region TestValidation Section
        /// <summary>
        /// This function is used to validate the test
        /// </summary>
        public bool ValidateTest()
        {
            bool bStatus = false;
            // An empty list is what remains when the test was not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                bStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The outcome reported is whatever TestResultObject holds after the overload has
                // run, passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no captured messages, the result is forced to FAIL and given a setup hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bStatus;
        }

        #endregion

        /// <summary>
        /// Results are written to testCase.TestResultObject rather than to the qITest argument.
        /// Validate812 receives Tx_Type, the value 14, and T_TERMINATE as its expectation. bStatus
        /// is never set, so the method returns false.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bStatus = false;
            try
            {
                QITestResult MainQIResult = new QITestResult("TD_8_1_1 : Verify EPT/ptxnfc packet");
                QITestResult SubQIResult_1 = new QITestResult("TD_8_1_1 : Verify T-terminate", 1);
                //Validate EPT
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject,
                    MsgType.Tx_Type, 14, MsgDecodedEnum.T_TERMINATE, null);
            }
            catch (Exception err)
            {
                // Any exception is logged with the test id and swallowed, so the caller still gets
                // false and no exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + err);
            }
            return bStatus;
        }


        /// <summary>
        /// This function is used to process AdditionalStatus Messages
        /// </summary>
        /// <returns>List of status messages</returns>
        public StatusMessage AddStatusMsgs()
        {
            // The status set holds one element expecting a Tx-type MSG_EPT message. The two
            // strings are the texts for the received and not-yet-received states.
            List<StatusMessageElement> sts = new List<StatusMessageElement>();
            StatusMessageElement sst = new StatusMessageElement(MsgType.Tx_Type, false, 1, (byte)MsgDecodedEnum.MSG_EPT,
                null);
            sst.strReceivedExpData = "Tester sent EPT packet.";
            sst.strNotreceivedExpData = "Tester yet to send EPT packet!";
            sts.Add(sst);
            StatusMessage atploadapplied = new StatusMessage(sts, 1);
            return atploadapplied;
        }

    }

}
