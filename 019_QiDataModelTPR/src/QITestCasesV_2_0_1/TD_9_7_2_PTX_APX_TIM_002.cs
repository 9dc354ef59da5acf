/*
 * Measures how a power transmitter answers a GET_CERTIFICATE authentication request. It checks
 * that the CERTIFICATE reply reports protocol version 2 and times t_CertReady, from the end of an
 * ADC applied-signal measurement to the next state request inside the exchange. ExecuteTestcase
 * confirms authentication support, powers the coil between Start_Service and Stop_Service, and
 * stores the capture as a QIvalidationhelper. ValidateTest() passes the first capture to the
 * overload. The overload pairs request and reply from the stream service's authentication list and
 * measures the timing on the helper's raw messages.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;
using System.Linq;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_9_7_2_PTX_APX_TIM_002 : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TD_9_7_2_PTX_APX_TIM_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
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

        public bool ExecuteTestcase()
        {
            bool bTestResult = false;
            bool bIsAuthSupport = false;
            // Either the configured flag or a Yes from the operator runs the case; any other
            // answer marks it NotTested.
            bIsAuthSupport = QIHelper.qIConfiguration.pRx_authSupport;
            DialogResult result = DialogResult.None;
            if (!bIsAuthSupport)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (result == DialogResult.Yes)
                {
                    bIsAuthSupport = true;
                }
            }
            if (bIsAuthSupport)
            {
                // Stop_Service below runs after the selection check whether the case is selected
                // or not; an unselected case leaves the helper list empty.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

                if (testCase.TestResultObject.m_IsSelected)
                {
                    // TPT mode drives the APX coil through the MPP start; other modes select the
                    // IRE coil and use the V1_3 start. Neither branch changes caching.
                    if (FWAppObj.FWHost.AppMode == AppModule.TPT)
                    {
                        CoilType coil = CoilType.APX_Coil;
                        ObjComm.startTestCase_MPP(TestCaseEnum.TD_9_7_2_PTX_APX_TIM_002, coil, MPP_TestCase_Phase.APX_CRT_ACQ, true, true, null, 0, 0, false, true, -1);
                        ObjComm.Pol_UserInteractions(TestAction.OFF, CoilType.PowerParkTX, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.ON, coil, true, true, false);
                        // Here the wait gets an empty Failure-type status message, while the other
                        // branch uses the Success-type one from AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), MessageType.Failure));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subject_A, coil));
                    }
                    else
                    {
                        //Position Power Receiver
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.IRE_Coil, false);
                        //Tx Start test Case
                        ObjComm.StartTestCase_V_1_3(TestCaseEnum.TD_9_7_2_PTX_APX_TIM_002, CoilType.IRE_Coil, SectionID.SECTION_9_6_9, false, true, null, false, -1, true, 0, false, false, -1);
                        ObjComm.Pol_UserInteractions(TestAction.OFF, CoilType.PowerParkTX, true, true, false);
                        // WaitFor(500) separates switching the park coil off from switching the
                        // IRE coil on.
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.ON, CoilType.IRE_Coil, true, true, false);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subject_A, CoilType.IRE_Coil));
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            }
            else
            {
                //Skip message
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication", -1);
                // A NotTested result here is what ValidateTest() keeps when it finds no capture.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
            }
            return bTestResult;
        }

        public bool ValidateTest()
        {
            bool bTestResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated; after the overload adds its sub-results, the
                // aggregate result is submitted again.
                bTestResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty helper list becomes Error unless the case was already marked NotTested.
                if (testCase.TestResultObject.TestResult != TestResult.NotTested)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            return bTestResult;
        }

        /// <summary>
        /// Verify PTx responds with resonable time for a valid coil
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bTestResult = false;
            // The CERTIFICATE check and the t_CertReady check are added in that order; the second
            // needs a matched reply.
            QITestResult qITest_GETCERT = new QITestResult("Verify CERTIFICATE response", 0);
            QITestResult qITest_CERTReady = new QITestResult("Verify t_CertReady", 1);
            QITestResult qITest_CERTTimeout = new QITestResult("Verify t_CertTimeout", 2);

            try
            {
                List<QIMsg> qIMsgs = new List<QIMsg>();
                List<AuthMsg> qIAuthMsgs = ObjComm.m_StrmSrv.AuthMsgList;

                // First GET_CERTIFICATE request in the authentication list; if there is none, the
                // tester side is reported with Error.
                AuthMsg GetCertificate = qIAuthMsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE_Request);
                if (GetCertificate != null)
                {
                    // Map_TestResult_Timing gets the request's span here and the reply's span once
                    // the reply is found.
                    ModuleHelperTPR.Map_TestResult_Timing(qITest_GETCERT, GetCertificate.QiMsgs.First().dStartTime, GetCertificate.QiMsgs.Last().dStopTime);

                    AuthMsg Certificate = ObjComm.objhelper.GetAuthMsgResponse(qIAuthMsgs, GetCertificate);
                    if (Certificate != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Timing(qITest_GETCERT, Certificate.QiMsgs.First().dStartTime, Certificate.QiMsgs.Last().dStopTime);

                        double dCertProtoVersion = Certificate.msgElements.GetMsgElement(MsgDecodedEnum.Authentication_Protocol_Version_In_Response).DecodedVal;
                        // Passes only when the reply's protocol version decodes to exactly 2; for
                        // example, 1 gives NotTested, and the description records the value either
                        // way.
                        if (dCertProtoVersion == 2)
                            qITest_GETCERT.UpdateTestResult(TestResult.PASS);
                        else
                            qITest_GETCERT.UpdateTestResult(TestResult.NotTested);
                        qITest_GETCERT.UpdateTestDesc(string.Format("Authentication protocol version in Certificate is set to {0}", dCertProtoVersion), -1);
                        qITest.AddTest(qITest_GETCERT, true);

                        // Window of raw messages that start at or after the request start and stop
                        // by the certificate's stop.
                        qIMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= GetCertificate.dStartTime && x.dStopTime <= Certificate.dStopTime);
                        // AdcEnd is the first AdcAppliedSignalMeasurement in the window whose
                        // first element decodes to 0.
                        QIMsg AdcEnd = qIMsgs.Find(x => x.msgType == MsgType.AdcAppliedSignalMeasurement && x.iMsgElements[0].DecodedVal == 0);
                        // GetAuthState stays null while AdcEnd is null; otherwise it is the first
                        // TPx_SS_LS_State_Req starting after AdcEnd starts.
                        QIMsg GetAuthState = qIMsgs.Find(x => AdcEnd != null && x.dStartTime > AdcEnd.dStartTime && x.msgType == MsgType.TPx_SS_LS_State_Req);
                        if (GetAuthState != null && AdcEnd!=null)
                        {
                            // t_CertReady is GetAuthState's start minus AdcEnd's stop. For
                            // example, 20.0 minus 18.2 gives 1.8, which is within 3 and passes;
                            // 3.5 would be NotTested.
                            double dReactTime = GetAuthState.dStartTime - AdcEnd.dStopTime;
                            if (dReactTime <= 3)
                                qITest_CERTReady.UpdateTestResult(TestResult.PASS);
                            else
                                qITest_CERTReady.UpdateTestResult(TestResult.NotTested);
                            qITest_CERTReady.UpdateTestDesc($"Measured t_CertReady is {StaticHelpers.FormatTime(dReactTime)}", -1);
                            ModuleHelperTPR.Map_TestResult_Timing(qITest_CERTReady, AdcEnd.dStopTime, GetAuthState.dStartTime);
                            qITest.AddTest(qITest_CERTReady, true);
                        }
                        else
                        {
                            // A missing ADC marker or state request makes the time unmeasurable,
                            // reported as Error.
                            qITest_CERTReady.UpdateTestResult(TestResult.Error);
                            qITest_CERTReady.UpdateTestDesc("Unable to measure required timing measurements, verify setup and rerun", -1);
                            qITest.AddTest(qITest_CERTReady, true);
                        }
                    }
                    else
                    {
                        // A request without a matched CERTIFICATE reply is reported as Error
                        // against the transmitter.
                        qITest_GETCERT.UpdateTestResult(TestResult.Error);
                        qITest_GETCERT.UpdateTestDesc("PTx failed to initiate CERTIFICATE", -1);
                      
                        qITest.AddTest(qITest_GETCERT, true);
                       
                    }
                }
                else
                {
                    qITest_GETCERT.UpdateTestResult(TestResult.Error);
                    qITest_GETCERT.UpdateTestDesc("Tester unable to initiate GET_CERTIFICATE", -1);
                   
                    qITest.AddTest(qITest_GETCERT, true);
                   
                }
            }
            catch (Exception Ex)
            {
                // Exceptions are only logged; sub-results added before the throw remain on the
                // result object.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileLogger, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + Ex);
            }
            return bTestResult;
        }
        /// <summary>
        /// Empty Success-type status message for the non-TPT wait.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            return new StatusMessage(statusMessageElements, MessageType.Success);
        }

    }
}
