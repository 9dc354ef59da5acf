/*
 * Checks the certificate version a power transmitter announces during authentication.
 * ExecuteTestcase starts the tester service, has the operator place and remove the device on the
 * Subset 0 coil, waits for messages and stores them as a QIvalidationhelper. ValidateTest then
 * finds the first AUTH_CHALLENGE in the stream service's AuthMsgList and grades its
 * AUTH_CERTIFICATE_TYPE element against 1. ExecuteTestcase has to run first, since validation is
 * skipped when no helper was stored.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;


namespace QiDataModelTPR.SyreZo
{
    #region REQ_1_1_1_PTX_APX_CRT_APV_001
    public class TD_1_1_1_PTX_APX_CRT_APV_001 : iTestCase
    {
        #region Public
        public TestCaseDetails testCase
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
        #region private

        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TD_1_1_1_PTX_APX_CRT_APV_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            #region A.1.1 REQ_1_1_1_PTX_APX_CRT_APV_001
            // An unselected case stores no helper, so ValidateTest marks the result NotVerified
            // unless it is already PASS.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Generate Subset0 Power Signals or Baseline Power Signals
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Subset_0_Coil);
                ObjComm.StartTestCase_V_1_3(1, CoilType.Subset_0_Coil, SectionID._1_1);
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.AnyCoil);
                ObjComm.WaitFor(500);

                //Place and remove PTx
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Subset_0_Coil);
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest passes only the first helper on, yet the check itself reads the
                // stream service list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.UNDEFINED, CoilType.Subset_0_Coil));
            }

            #endregion
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retVal;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if(testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotVerified);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retval;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            var retVal = false;

            // Created before the try so that exactly one sub-result is added on every path that
            // does not throw.
            QITestResult Certificate_Version = new QITestResult("Verify Certificate Version", 1);
            try
            {
                List<AuthMsg> authMsgList = ObjComm.m_StrmSrv.AuthMsgList;

                // Find returns the earliest challenge in list order; later challenges are not
                // examined.
                var AuthChallenge = authMsgList.Find(x => (x.AuthMsgType == AuthenticationMsgType.AUTH_CHALLENGE));
                if (AuthChallenge != null)
                {
                    //Validate Authentication challenge sequence
                    var AuthencertType = ObjComm.objhelper.GetQIdecodedElement(AuthChallenge.msgElements, MsgDecodedEnum.AUTH_CERTIFICATE_TYPE);
                    // The null-conditional yields null when the element is missing, and null == 1
                    // is false, so a missing element is graded FAIL rather than throwing.
                    if (AuthencertType?.DecodedVal == 1)
                    {
                        Certificate_Version.UpdateTestResult(TestResult.PASS);
                        Certificate_Version.UpdateTestDesc("Certificate Version is set to 1");
                    }
                    else
                    {
                        Certificate_Version.UpdateTestResult(TestResult.FAIL);
                        Certificate_Version.UpdateTestDesc("Certificate Version is not set to 1");
                    }
                }
                else
                {
                    // A missing challenge is reported as NotVerified rather than FAIL.
                    Certificate_Version.UpdateTestResult(TestResult.NotVerified);
                    Certificate_Version.UpdateTestDesc("BSUT failed to send Certificate");
                }
                qITest.AddTest(Certificate_Version);

            }
            catch (Exception ex)
            {
                // On an exception Certificate_Version is not added, and the error is written to
                // the debug log with the test case name.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Any, testCase.TestCaseEnum.ToString() + $" --> {nameof(ValidateTest)}()" + ex?.ToString());
            }
            return retVal;
        }


        /// <summary>
        /// Empty status message that ExecuteTestcase hands to waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElement = new List<StatusMessageElement>();
            StatusMessage message = new StatusMessage(statusMessageElement, 1);
            return message;
        }
    }
    #endregion
}
