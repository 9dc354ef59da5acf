/*
 * Measures how a power transmitter answers a GET_DIGEST authentication request. It checks that the
 * DIGESTS reply reports protocol version 1 and times t_DigestReady, from the end of an ADC
 * applied-signal measurement to the next state request. ExecuteTestcase confirms authentication
 * support, runs a coil power cycle between Start_Service and Stop_Service, and stores the capture
 * as a QIvalidationhelper. ValidateTest() then hands the first capture to the overload. The
 * overload combines the stream service's authentication list with the helper's raw messages to
 * produce the sub-results.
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
    public class TD_9_7_1_PTX_APX_TIM_001 : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TD_9_7_1_PTX_APX_TIM_001()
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
            // Either the configured flag or a Yes from the operator enables the run; any other
            // answer leads to the NotTested skip below.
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
                // Stop_Service below runs after the selection check whether or not the case is
                // selected; an unselected case adds no helper.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

                if (testCase.TestResultObject.m_IsSelected)
                {
                    // TPT mode starts the APX coil through the MPP sequence and does not touch
                    // caching. Other modes select the IRE coil, use the V1_3 start and enable
                    // caching around the capture.
                    if (FWAppObj.FWHost.AppMode == AppModule.TPT)
                    {
                        CoilType coil = CoilType.APX_Coil;
                        ObjComm.startTestCase_MPP(TestCaseEnum.TD_9_7_1_PTX_APX_TIM_001, coil, MPP_TestCase_Phase.APX_CRT_ACQ, true, true, null, 0, 0, false, true, -1);
                        ObjComm.Pol_UserInteractions(TestAction.OFF, CoilType.PowerParkTX, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.ON, coil, true, true, false);
                        // Here the wait gets an empty Failure-type status message; the non-TPT
                        // branch passes AddStatusMsgs instead.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), MessageType.Failure));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subject_A, coil));
                    }
                    else
                    {
                        //Position Power Receiver
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.IRE_Coil, false);
                        //Tx Start test Case
                        ObjComm.StartTestCase_V_1_3(TestCaseEnum.TD_9_7_1_PTX_APX_TIM_001, CoilType.IRE_Coil, SectionID.SECTION_9_6_9, false, true, null, false, -1, true, 0, false, false, -1);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.OFF, CoilType.PowerParkTX, true, true, false);
                        // WaitFor(500) separates switching the park coil off from switching the
                        // IRE coil on.
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.ON, CoilType.IRE_Coil, true, true, false);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subject_A, CoilType.IRE_Coil));
                        // Caching is turned off only after the Getupdatedmsgs result has been
                        // stored in a helper.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            }
            else
            {
                //Skip message
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication", -1);
                // Leaving the result NotTested keeps ValidateTest() from reporting the empty
                // capture as Error.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
            }
            return bTestResult;
        }

        public bool ValidateTest()
        {
            bool bTestResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is passed on. The overload adds its sub-results, and the
                // aggregate result is then submitted again.
                bTestResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // A skipped case keeps NotTested; any other case without a capture becomes Error.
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
            // The DIGESTS check and the t_DigestReady check are added in that order; the second
            // one is only reached when a DIGESTS reply is found.
            QITestResult qITest_GETDIGEST = new QITestResult("Verify DIGESTS response", 0);
            QITestResult qITest_digestready = new QITestResult("Verify t_DigestReady", 1);
            QITestResult qITest_digesttimeout = new QITestResult("Verify t_DigestTimeout", 2);

            try
            {
                List<QIMsg> qIMsgs = new List<QIMsg>();
                List<AuthMsg> qIAuthMsgs = ObjComm.m_StrmSrv.AuthMsgList;

                // First GET_DIGEST request in the authentication list; if it is absent, the tester
                // side is reported with Error.
                AuthMsg GetDigest = qIAuthMsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_DIGEST_Request);
                if (GetDigest != null)
                {
                    // Map_TestResult_Timing receives the request's span here (first message start,
                    // last message stop) and the reply's span below.
                    ModuleHelperTPR.Map_TestResult_Timing(qITest_GETDIGEST, GetDigest.QiMsgs.First().dStartTime, GetDigest.QiMsgs.Last().dStopTime);

                    AuthMsg Digest = ObjComm.objhelper.GetAuthMsgResponse(qIAuthMsgs, GetDigest);
                    if (Digest != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Timing(qITest_GETDIGEST, Digest.QiMsgs.First().dStartTime, Digest.QiMsgs.Last().dStopTime);

                        double dDigestProtoVersion = Digest.msgElements.GetMsgElement(MsgDecodedEnum.Authentication_Protocol_Version_In_Response_Supported_Auth_Protocol_Version_DIGESTS).DecodedVal;
                        // The DIGESTS reply passes only with protocol version exactly 1. Any other
                        // decoded value is NotTested, and the description shows the value either
                        // way.
                        if (dDigestProtoVersion == 1)
                            qITest_GETDIGEST.UpdateTestResult(TestResult.PASS);
                        else
                            qITest_GETDIGEST.UpdateTestResult(TestResult.NotTested);
                        qITest_GETDIGEST.UpdateTestDesc(string.Format("Authentication protocol version in DIGESTS is set to {0}", dDigestProtoVersion), -1);
                        qITest.AddTest(qITest_GETDIGEST, true);

                        // Keeps only the helper's raw messages that start at or after the request
                        // start and stop by the reply stop, so events outside the exchange are
                        // ignored.
                        qIMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= GetDigest.dStartTime && x.dStopTime <= Digest.dStopTime);
                        // AdcEnd is the first AdcAppliedSignalMeasurement in that window whose
                        // first element decodes to 0.
                        QIMsg AdcEnd = qIMsgs.Find(x => x.msgType == MsgType.AdcAppliedSignalMeasurement && x.iMsgElements[0].DecodedVal == 0);
                        // The null check inside the predicate makes GetAuthState null when AdcEnd
                        // is missing. Otherwise it is the first TPx_SS_LS_State_Req that starts
                        // after AdcEnd starts.
                        QIMsg GetAuthState = qIMsgs.Find(x => AdcEnd != null && x.dStartTime > AdcEnd.dStartTime && x.msgType == MsgType.TPx_SS_LS_State_Req);
                        if (GetAuthState != null && AdcEnd!=null)
                        {
                            // t_DigestReady runs from AdcEnd's stop to GetAuthState's start. For
                            // example, a stop at 10.0 and a start at 12.5 give 2.5, which is
                            // within 3 and passes; 3.4 would be NotTested.
                            double dReactTime = GetAuthState.dStartTime - AdcEnd.dStopTime;
                            if (dReactTime <= 3)
                                qITest_digestready.UpdateTestResult(TestResult.PASS);
                            else
                                qITest_digestready.UpdateTestResult(TestResult.NotTested);
                            qITest_digestready.UpdateTestDesc($"Measured t_DigestReady is {StaticHelpers.FormatTime(dReactTime)}", -1);
                            ModuleHelperTPR.Map_TestResult_Timing(qITest_digestready, AdcEnd.dStopTime, GetAuthState.dStartTime);
                            qITest.AddTest(qITest_digestready, true);
                        }
                        else
                        {
                            // If either marker is missing, the time cannot be measured, and this
                            // is reported as Error rather than NotTested.
                            qITest_digestready.UpdateTestResult(TestResult.Error);
                            qITest_digestready.UpdateTestDesc("Unable to measure required timing measurements, verify setup and rerun", -1);
                            qITest.AddTest(qITest_digestready, true);
                        }
                    }
                    else
                    {
                        // A GET_DIGEST with no matched reply is put down to the transmitter but is
                        // still reported as Error.
                        qITest_GETDIGEST.UpdateTestResult(TestResult.Error);
                        qITest_GETDIGEST.UpdateTestDesc("PTx failed to initiate DIGESTS", -1);                       
                        qITest.AddTest(qITest_GETDIGEST, true);
                    }
                }
                else
                {
                    qITest_GETDIGEST.UpdateTestResult(TestResult.Error);
                    qITest_GETDIGEST.UpdateTestDesc("Tester unable to initiate GET_DIGEST", -1);
                    qITest.AddTest(qITest_GETDIGEST, true);
                }
            }
            catch (Exception Ex)
            {
                // Exceptions only reach the file logger; sub-results already added stay on the
                // result object.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileLogger, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + Ex);
            }
            return bTestResult;
        }
        /// <summary>
        /// Empty Success-type status message used by the non-TPT wait.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            return new StatusMessage(statusMessageElements, MessageType.Success);
        }

    }
}
