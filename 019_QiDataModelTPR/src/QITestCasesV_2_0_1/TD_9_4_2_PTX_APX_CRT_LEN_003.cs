/*
 * Checks that the certificate chain segment sent by the transmitter has a length from 1 to 256.
 * ExecuteTestcase gates on authentication support, starts the service, and sets two authentication
 * request fields to 1 and 0. It uses the V2_0 call in MPP mode and the plain call otherwise, then
 * captures one session across a coil swap. ValidateTest grades only when that capture produced a
 * helper. The length check reads the first Cert message from the stream service's AuthMsgList, not
 * from the helper itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms.VisualStyles;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using static QiDataModelTPR.QITestCasesV_2_0_1.TD_9_2_1_TEST_PTX_APX_FLW_CFF_001;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_9_4_2_PTX_APX_CRT_LEN_003 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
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
        private TestCaseDetails testObj = null;
        
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        private List<QIvalidationhelper> _qivalidation = null;
        
        /// <summary>
        /// The helper list starts empty, so a run that captured nothing drives ValidateTest into
        /// its NOT_EXECUTED branch.
        /// </summary>
        public TD_9_4_2_PTX_APX_CRT_LEN_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
             _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool ret = false;
            bool supportsAuthenticationFlag = QIHelper.qIConfiguration.pRx_authSupport;
            System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.None;
            // The prompt is shown only when configuration does not already declare authentication
            // support.
            if (supportsAuthenticationFlag == false)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk);
                if (result == System.Windows.Forms.DialogResult.Yes) supportsAuthenticationFlag = true;
            }

            if (supportsAuthenticationFlag == true)
            {
                // Start_Service and Stop_Service are keyed by the same TestId. Stop_Service runs
                // whether or not the case was selected.
                ObjComm.Start_Service(testCase.TestId.ToString());

                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        CoilType CoilID = CoilType.MPP;
                        ObjComm.startTestCase_MPP(3, CoilID, MPP_TestCase_Phase.HandshakingPhase, true);

                        // In MPP mode, the V2_0 configuration call sets
                        // AUTH_REQ_CHALLNG_OR_DIGESTS to 1 and AUTH_REQ_AUTHSIG_OR_CERCHAIN to 0
                        // before the coil swap.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.AUTH_REQ_CHALLNG_OR_DIGESTS, 1);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.AUTH_REQ_AUTHSIG_OR_CERCHAIN, 0);

                        ObjComm.Pol_UserInteractions(TestAction.UD_OUT_USER, CoilType.PRC);
                        //ComSupport: ReplaceCoil
                        ObjComm.Pol_UserInteractions(TestAction.UD_IN_USER, CoilID);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilID));
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.PRC_Auth, false);
                        ObjComm.StartTestCase_V_1_3(11, CoilType.PRC_Auth, SectionID.Digital_Ping_null, false, true, null, false, -1, true, 0, false, false, 3);

                        // The non-MPP path sets the same two fields through the non-V2_0 call.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.AUTH_REQ_CHALLNG_OR_DIGESTS, 1);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.AUTH_REQ_AUTHSIG_OR_CERCHAIN, 0);
                        ObjComm.Pol_UserInteractions(TestAction.UD_OUT_USER, CoilType.PRC);
                        ObjComm.WaitFor(500); // no GetCert or Alert shpuld be schengular from Tester... Adding sufficent delay.
                        ObjComm.Pol_UserInteractions(TestAction.UD_IN_USER, CoilType.PRC_Auth);
                        // This wait uses the ten-minute timing parameter with AddStatusMsgs' empty
                        // expectation.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.PRC_Auth));
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // This FAIL survives ValidateTest, whose empty-list branch leaves a FAIL result
                // unchanged.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return ret;
        }

        public bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is passed in. Its contents are not read by the overload,
                // which works from AuthMsgList.
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The result is passed back through UpdateTestResult with its own current value,
                // after the sub-test has been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }

            return ret;

        }

        /// <summary>
        /// The first Cert message is used. Without one the result is NOT_EXECUTED. A missing
        /// segment element falls into the FAIL branch, just like an out-of-range length.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            QITestResult QItest_Certificate_Length = new QITestResult("Verify the Length of Certificate Chain Segment", 1);
            try
            {
                List<AuthMsg> Auth_Message_ = ObjComm.m_StrmSrv.AuthMsgList;
                AuthMsg Authentication_Certificate_msg = Auth_Message_.Find(x => x.AuthMsgType == AuthenticationMsgType.Cert);

                if (Authentication_Certificate_msg != null)
                {
                    QIMsgElement Certificate_segment_Element = ObjComm.objhelper.GetQIdecodedElement(Authentication_Certificate_msg.msgElements, MsgDecodedEnum.AUTH_SIGNATURE_OR_CERTCHAIN_SGNMT);

                    // The bounds are inclusive. For example, 200 payload bytes pass with the
                    // description "Length of Certificate Chain Segment is 200", while 0 or 300
                    // bytes fail.
                    if (Certificate_segment_Element != null && Certificate_segment_Element.PayloadBytes.Count >= 1 && Certificate_segment_Element?.PayloadBytes.Count <= 256)
                    {
                        QItest_Certificate_Length.UpdateTestResult(TestResult.PASS);
                        QItest_Certificate_Length.UpdateTestDesc(string.Format("Length of Certificate Chain Segment is {0}", Certificate_segment_Element?.PayloadBytes.Count));


                    }
                    else
                    {
                        QItest_Certificate_Length.UpdateTestResult(TestResult.FAIL);
                        QItest_Certificate_Length.UpdateTestDesc("Length of Certificate Chain Segment is not in between 1 and 256");
                        // Timing is mapped only on failure, spanning from the first QiMsg start
                        // time to the last QiMsg stop time of the Cert message.
                        ModuleHelperTPR.Map_TestResult_Timing(QItest_Certificate_Length, Authentication_Certificate_msg.QiMsgs.First().dStartTime, Authentication_Certificate_msg.QiMsgs.Last().dStopTime);

                    }
                }
                else
                {
                    QItest_Certificate_Length.UpdateTestResult(TestResult.NOT_EXECUTED);
                    QItest_Certificate_Length.UpdateTestDesc("BSUT failed to send Certificate");
                }

                // The sub-test is added in every non-throwing path, whether it is PASS, FAIL or
                // NOT_EXECUTED.
                qITest.AddTest(QItest_Certificate_Length);

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test case enum name and swallowed. In that case
                // no sub-test is added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppSupportFile, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString());
            }
            return ret;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();

            // An empty element list is passed with 1, so the wait has no specific status element
            // to report on.
            return new StatusMessage(list, 1);
        }
    }
}
