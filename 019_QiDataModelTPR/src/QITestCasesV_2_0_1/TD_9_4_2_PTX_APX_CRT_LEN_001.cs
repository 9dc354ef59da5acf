/*
 * Runs and grades a compliance test that checks the certificate chain segment length a power
 * transmitter reports during authentication. ExecuteTestcase drives the tester, powers the coils
 * and stores the captured messages in qIvalidationhelpers. ValidateTest must run after it, because
 * it grades only when that list holds an entry. Grading reads the authentication messages from
 * ObjComm.m_StrmSrv.AuthMsgList and records one subtest on the case's result object. The shared
 * ObjComm instance is obtained in the constructor from QI_TesterCommCfg.GetTesterCommCfgObject.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using System.Linq;
using QiDataResultsModel;
using LordeLix;
using TelroTraTPR;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_9_4_2_PTX_APX_CRT_LEN_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Gets one entry per captured run from ExecuteTestcase; ValidateTest grades only the first
        /// entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #region Properties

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
        #endregion Properties

        #region "Methods"
        public TD_9_4_2_PTX_APX_CRT_LEN_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Both fields are created here, so ExecuteTestcase can add to the list without
            // checking for null.
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// This function will perform action on Tester and BSUT, get updated updated messages
        /// and create a list for validation
        /// </summary>
        /// <returns>Teturns true, if execution fails</returns>
        public bool ExecuteTestcase()
        {
            bool IsExecFailed = false;

            // Authentication support comes from configuration first. The operator is asked only
            // when that is false, and a Yes answer sets only the local flag for this run.
            bool authsupport = QIHelper.qIConfiguration.pRx_authSupport;
            DialogResult result = DialogResult.None;
            if (!authsupport)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                if (result == DialogResult.Yes)
                    authsupport = true;
            }
            if (authsupport)
            {
                // The service starts before the selection check and stops after it, so an
                // unselected case still opens and closes the service.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)MPPTestCaseNumberEnum.PTx_Auth);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // MPP plug mode drives the MPP pad through the V2.0 calls. Any other mode
                    // selects coil A11 and uses the V1.3 start routine.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_Plug)
                    {
                        CoilType _MPP_Pad = CoilType.MPPPad;

                        ObjComm.startTestCase_MPP((int)MPP_TestcaseNumEnum.PTX_APX_AU_CRT_LEN, _MPP_Pad, MPP_TestCase_Phase.Phase_Certificates);

                        // Sets the tester's UserConfigByte0 to 64 before either coil is powered.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.UserConfigByte0, 64);
                        ObjComm.Pol_UserInteractions(TestAction.TurnOnTestCoil, CoilType.AirGapCoil, true);
                        ObjComm.Pol_UserInteractions(TestAction.TurnOnPad, _MPP_Pad, true);
                        // This branch waits with a limit of 300 and a status message built with 0.
                        // The other branch uses the ten-minute timing parameter and AddStatusMsgs.
                        // Messages are collected only after the wait returns.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance_TC, _MPP_Pad));
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.CoilA11, false);
                        ObjComm.StartTestCase_V_1_3((int)TestcaseNumberEnum.PTx_Auth_UnsolLenCertChainSeg, CoilType.CoilA11, SectionID.section_B3, false, true, null, false, -1, true, 0, false, false, 1);

                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.UserConfigByte0, 64);
                        ObjComm.Pol_UserInteractions(TestAction.TurnOnTestCoil, CoilType.AirGapCoil, true);
                        // Only this branch puts a 500 delay between powering the test coil and
                        // powering the pad.
                        ObjComm.WaitFor(500, null);
                        ObjComm.Pol_UserInteractions(TestAction.TurnOnPad, CoilType.CoilA11, true);

                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance_TC, CoilType.CoilA11));
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                // Marking the case NotSelected lets ValidateTest tell a skipped run from a failed
                // capture, so it does not overwrite the result with Aborted.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NotSelected);
            }
            // IsExecFailed is not changed anywhere in this method, so every path returns false.
            return IsExecFailed;
        }

        /// <summary>
        /// This function will validate current testcase and generate report
        /// Expected results - In Testcase 9.4.2 : 
        ///                      The value of the Length of Certificate Chain Segment field shall be in the range 1 to 64 inclusive.
        /// </summary>
        /// <returns>Teturns true, if execution fails</returns>
        public bool ValidateTest()
        {
            bool bretVal = false;

            // An empty list means either execution was skipped or nothing was captured. The
            // NotSelected check below separates the two.
            if (qIvalidationhelpers.Count > 0)
            {
                bretVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the overload left on the result object, so the final state
                // is pushed through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                if (testCase.TestResultObject.TestResult != TestResult.NotSelected)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return bretVal;
        }

        /// <summary>
        /// This function will validate current testcase and generate report
        /// Expected results - In Testcase 9.4.2 : 
        ///                      The value of the Length of Certificate Chain Segment field shall be in the range 1 to 64 inclusive.
        /// </summary>
        /// <returns>Returns true, if execution fails</returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _returnValue = false;

            QITestResult test1 = new QITestResult("Verify the Length of Certificate Chain Segment", 1);

            try
            {
                List<AuthMsg> lstAuthMsg = ObjComm.m_StrmSrv.AuthMsgList;

                // Find returns the first certificates message in list order, so when several were
                // captured only the earliest is graded.
                AuthMsg CertChainRsp = lstAuthMsg.Find(x => x.AuthMsgType == AuthenticationMsgType.MSG_CERTIFICATES);

                if (CertChainRsp != null)
                {
                    QIMsgElement cert = ObjComm.objhelper.GetQIdecodedElement(CertChainRsp.msgElements, MsgDecodedEnum.Length_of_Cert_chain_seg);

                    // The count of payload bytes in the decoded element is what gets checked.
                    // Counts of 1 to 64 pass, so 64 passes while 0 or 65 fails. A missing element
                    // also fails.
                    if (cert != null && cert.PayloadBytes.Count >= 1 && cert?.PayloadBytes.Count <= 64)
                    {
                        test1.UpdateTestResult(TestResult.PASS);
                        test1.UpdateTestDesc($"Length of Certificate Chain Segment is {cert?.PayloadBytes.Count}");
                    }
                    else
                    {
                        test1.UpdateTestResult(TestResult.FAIL);
                        test1.UpdateTestDesc("Length of Certificate Chain Segment is not in between 1 and 64");
                    }
                    // The timing runs from the start of the first raw message to the stop of the
                    // last raw message that make up the certificates response.
                    ModuleHelperTPR.Map_TestResult_Timing(test1, CertChainRsp.QiMsgs.First().dStartTime, CertChainRsp.QiMsgs.Last().dStopTime);
                }
                else
                {
                    test1.UpdateTestResult(TestResult.Aborted);
                    test1.UpdateTestDesc($"BSUT failed to send Certificate");
                }

                qITest.AddTest((SubTestCaseBase)test1, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }

            return _returnValue;
        }

        /// <summary>
        /// Builds the status message for the non-MPP wait: an empty element list with 1, where the
        /// MPP branch passes 0.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststsmsg = new List<StatusMessageElement>();
            return new StatusMessage(lststsmsg, 1);
        }
        #endregion
    }
}
