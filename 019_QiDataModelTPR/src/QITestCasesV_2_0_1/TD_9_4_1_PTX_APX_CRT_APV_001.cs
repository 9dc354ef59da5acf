/*
 * Checks the authentication protocol version carried in a PTx's CERTIFICATE response.
 * ExecuteTestcase settles authentication support from configuration or an operator prompt, starts
 * the tester service, drives the coil remove/add for the current app mode and stores a message
 * snapshot in qIvalidationhelpers. ValidateTest then finds the first CERTIFICATE message in
 * ObjComm's AuthMsgList, decodes its AuthMsgProtVer element, and passes only when the decoded
 * value is 1. Results are recorded on the test result objects, and both public methods return
 * false.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_9_4_1_PTX_APX_CRT_APV_001 : iTestCase
    {
        #region Member declaration

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase adds one entry per selected run. ValidateTest uses only whether the list
        /// is empty and its first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// QI_Comm Class Object
        /// </summary>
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
        #endregion Member declaration

        #region Constructor
        public TD_9_4_1_PTX_APX_CRT_APV_001()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this._qivalidation = new List<QIvalidationhelper>();
        }
        #endregion Constructor

        #region ExecuteTestcase

        public bool ExecuteTestcase()
        {
            bool bReturn = false;
            // The configured flag wins. The operator is asked only when it is false, and any
            // answer other than Yes skips the test.
            bool supportauth = LordeLix.QIHelper.qIConfiguration.pRx_authSupport;
            System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.None;
            //Conditional to ask for authentication support
            if (supportauth == false)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                if (result.Equals(System.Windows.Forms.DialogResult.Yes)) supportauth = true;
            }
            if (supportauth == true)
            {
                //To start service
                ObjComm.Start_Service(testCase.TestId.ToString());

                // An unselected test captures nothing, so ValidateTest later reports Error.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        var coil = CoilType.LowPower;
                        // MPP mode uses the low-power coil in NDS and asks to remain there. This
                        // file makes no caching or slot-mask calls in either branch.
                        ObjComm.startTestCase_MPP(1, coilType: coil, enPhase: MPP_TestCase_Phase.NDS, isRemainInNDS: true);
                        ObjComm.Pol_UserInteractions(TestAction.Wait, CoilType.NONE);
                        ObjComm.Pol_UserInteractions(TestAction.Remove_Add, coil);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, coil));
                    }
                    else
                    {
                        //Note : Start Testcase should always follows StartTest case
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.HighPower, false);
                        ObjComm.StartTestCase_V_1_3(1, CoilType.HighPower);

                        //Note : Add/remove to start putting the phase in known state
                        ObjComm.Pol_UserInteractions(TestAction.Wait, CoilType.NONE);
                        ObjComm.WaitFor(500);     //Note - Allowing PTx to be in Power Transfer state, to validate strength packet if receiving
                        ObjComm.Pol_UserInteractions(TestAction.Remove_Add, CoilType.HighPower);

                        // The non-MPP wait uses the ten-minute parameter and the element-less
                        // expectation from AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, CoilType.HighPower));
                    }
                }
                //To stop service
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // This SKIPPED result survives ValidateTest because no helper is ever added.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.SKIPPED);
            }
            return bReturn;
        }
        #endregion ExecuteTestcase

        #region ValidateTest

        public bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result through UpdateTestResult once the sub-result has
                // been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Error is written only when the test was not already skipped.
                if (testCase.TestResultObject.TestResult != AppFrameWork.TestResult.SKIPPED)
                {
                    testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return result;
        }

        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            QiDataResultsModel.QITestResult qiTest_1 = new QiDataResultsModel.QITestResult("TD 9_4_1 : Verify Certificate Version", 1);
            try
            {
                var qImsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // Find returns the first CERTIFICATE entry, or null when none was captured.
                var SetCert = qImsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATE);

                if (SetCert != null)
                {
                    var version = ObjComm.objhelper.GetQIdecodedElement(SetCert.msgElements, MsgDecodedEnum.AuthMsgProtVer);
                    // If the element is missing, version?.DecodedVal is null and the comparison is
                    // false, so the check fails rather than erroring. A decoded value of 2 also
                    // fails.
                    if (version?.DecodedVal == 1)
                    {
                        qiTest_1.UpdateTestResult(AppFrameWork.TestResult.PASS);
                        qiTest_1.UpdateTestDesc("Authentication Protocol Version in the CERTIFICATE authentication response is 0x1");
                    }
                    else
                    {
                        qiTest_1.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                        qiTest_1.UpdateTestDesc("Authentication Protocol Version in the CERTIFICATE authentication response is not 0x1");

                    }
                    // Timing spans the CERTIFICATE entry's first to last QI message.
                    ModuleHelperTPR.Map_TestResult_Timing(qiTest_1, SetCert.QiMsgs.First().dStartTime, SetCert.QiMsgs.Last().dStopTime);
                }
                else
                {
                    // No timing is mapped when no certificate was seen.
                    qiTest_1.UpdateTestResult(AppFrameWork.TestResult.Error);
                    qiTest_1.UpdateTestDesc("BSUT failed to send Certificate");

                }
                // The sub-result is added in both branches.
                qITest.AddTest(qiTest_1);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so a throw before AddTest leaves no sub-result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex.ToString());
            }
            return result;
        }


        #endregion ValidateTest

        #region Misc       

        /// <summary>
        /// Function to add the status message expected for the testcase
        /// </summary>
        /// <returns>Status Messagae</returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msElements = new List<StatusMessageElement>();

            // Builds the expectation with no elements, so the wait carries no per-message
            // expectations.
            return new StatusMessage(msElements);
        }

        #endregion Misc
    }
}
