/*
 * Runs a PTx authentication timing test around the GET_CERTIFICATE/CERTIFICATE exchange and grades
 * the captured traffic. ExecuteTestcase decides whether the test applies from the ESDF
 * authentication flag or, failing that, a Yes/No prompt. It then drives the tester through a ping
 * while the message stream service runs, and stores the captured messages as a QIvalidationhelper.
 * ValidateTest later hands the first stored helper to ValidateSubTest, which finds GET_CERTIFICATE
 * and its reply in the stream service's authentication list. ValidateSubTest grades the reply's
 * protocol version and checks the gap between an Auxiliary Data Control message and the next EPP
 * query against 3.0. ExecuteTestcase must run first, since the helper list it fills is the only
 * capture that validation reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    public class PTX_APX_TIM_002 : TCExecutionAbstract
    {
        /// <summary>
        /// Does no pre-execution work; whether the test applies is decided inside ExecuteTestcase.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Never blocks validation, so ValidateTest also runs when ExecuteTestcase marked the case
        /// NA; the empty helper list then keeps that NA in place.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }


        public override bool ExecuteTestcase()
        {
            bool m = false;
            // A false ESDF flag is not final: the operator is asked, and only a Yes answer makes
            // the test applicable.
            Boolean isAPA = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<Boolean>(ESDFElement.IS_PTX_AUTHENTICATION_SUPPORTED);
            DialogResult msgResult = DialogResult.None;
            if (!isAPA)
            {
                msgResult = FWAppObj.FWHost.ShowMessage(@"Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk,
                     MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                if (msgResult == DialogResult.Yes)
                    isAPA = true;
            }

            if (isAPA)
            {
                // The stream service starts before any tester command so the ping's traffic and
                // authentication messages are recorded; Stop_Service closes it whether or not the
                // case is selected.
                ObjComm.Start_Service(testCase.TestId.ToString());

                // An unselected case still starts and stops the service but captures nothing, so
                // qIvalidationhelpers stays empty and ValidateTest marks it BLANK unless its
                // result is already NA.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        CoilType coilType = CoilType.MPP_MFG;
                        // MPP builds use the MPP start call with the MPP_MFG coil and a fixed 300
                        // wait, whereas the other branch uses the APX_RECT coil and the ten-minute
                        // timing parameter.
                        ObjComm.startTestCase_MPP(17, coilType, MPP_TestCase_Phase.MM);
                        _ = ObjComm.Pol_UserInteractions(TestAction.SelectCoil, CoilType.INT_COIL);
                        _ = ObjComm.Pol_UserInteractions(TestAction.StartPing, coilType);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coilType));
                    }
                    else
                    {
                        // APX_RECT is selected on the tester API before the test case starts; the
                        // user interaction that follows selects INT_COIL, and a 500 wait separates
                        // that step from the ping.
                        this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.APX_RECT);

                        ObjComm.StartTestCase_V_1_3(16, CoilType.APX_RECT, SectionID.PRE_PWR_XFER);

                        _ = ObjComm.Pol_UserInteractions(TestAction.SelectCoil, CoilType.INT_COIL);

                        ObjComm.WaitFor(500);

                        _ = ObjComm.Pol_UserInteractions(TestAction.StartPing, CoilType.APX_RECT);

                        // Waits using the ten-minute delay and the current firmware update count,
                        // then stores the result of Getupdatedmsgs as a helper tagged with
                        // APX_RECT and a default subtest.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.APX_RECT));
                    }
                }

                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // For a PTx without authentication the case is marked NA with a reason, and the
                // service is never started.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }
            return m;
        }

        public override bool ValidateTest()
        {
            bool m = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated; sub-results land on the case's result
                // object, whose own TestResult is then passed back through UpdateTestResult.
                m = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if ((int)testCase.TestResultObject.TestResult != (int)TestResult.NA)
            {
                // Reached when nothing was captured for an applicable case; an NA set by
                // ExecuteTestcase is left untouched.
                testCase.TestResultObject.UpdateTestResult(TestResult.BLANK);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }


            return m;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool m = false;
            QITestResult t_GetCert = new QITestResult("Verify CERTIFICATE response", 0);
            QITestResult t_CertReady = new QITestResult("Verify t_CertReady", 1);
            QITestResult t_CertTimeout = new QITestResult("Verify t_CertTimeout", 2);
            List<QIMsg> QiMsglst;
            List<AuthMsg> authMsgs;
            double DecVal;
            double t_delta;
            try
            {
                QiMsglst = new List<QIMsg>();
                authMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // Only the first GET_CERTIFICATE in the stream service's authentication list is
                // graded; without one, the result is BLANK and nothing else is checked.
                AuthMsg GetCertificate = authMsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE);
                if (GetCertificate != null)
                {
                    // The request's span runs from its first segment's start to its last segment's
                    // stop; First() and Last() throw on an empty QiMsgs list, which the catch
                    // below logs.
                    ModuleHelperTPR.Map_TestResult_Timing(t_GetCert, GetCertificate.QiMsgs.First().dStartTime, GetCertificate.QiMsgs.Last().dStopTime);
                    AuthMsg Certificate = ObjComm.objhelper.GetAuthMsgResponse(authMsgs, GetCertificate);
                    // A reply of any other authentication type counts as no answer from the PTx
                    // and gives BLANK, not FAIL.
                    if (Certificate != null && Certificate.AuthMsgType == AuthenticationMsgType.CERTIFICATE)
                    {
                        ModuleHelperTPR.Map_TestResult_Timing(t_GetCert, Certificate.QiMsgs.First().dStartTime, Certificate.QiMsgs.Last().dStopTime);
                        DecVal = Certificate.msgElements.GetMsgElement(MsgDecodedEnum.e_certificate_protocol_version).DecodedVal;
                        // Example: a decoded protocol version of 2 passes, while 1 or 3 fails; the
                        // description records the decoded value either way.
                        if (DecVal == 0x02)
                            t_GetCert.UpdateTestResult(TestResult.PASS);
                        else
                            t_GetCert.UpdateTestResult(TestResult.FAIL);
                        t_GetCert.UpdateTestDesc($"Authentication protocol version in Certificate is set to {DecVal}");
                        qITest.AddTest(t_GetCert);

                        // Keeps only captured messages lying wholly between the request's start
                        // and the reply's stop, so control or query messages outside the exchange
                        // are ignored.
                        QiMsglst = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= GetCertificate.dStartTime && x.dStopTime <= Certificate.dStopTime);
                        // The gap starts at the first Auxiliary Data Control in the window whose
                        // first decoded element is zero.
                        QIMsg AdcEnd = QiMsglst.Find(x => x.msgType == MsgType.Auxiliary_Data_Control && x.iMsgElements[0].DecodedVal == 0x00);
                        // The null check inside the lambda makes this search return null when no
                        // such control message exists, which leads to BLANK below.
                        QIMsg iQiMsg = QiMsglst.Find(x => AdcEnd != null && x.dStartTime > AdcEnd.dStartTime && x.msgType == MsgType._QUERY_TYPE_EPP);
                        if (iQiMsg != null && AdcEnd != null)
                        {

                            // Example: AdcEnd stops at 10.0 and the EPP query starts at 12.5, so
                            // t_delta is 2.5, within 3.0, and passes; a query at 13.5 gives 4.0
                            // and fails.
                            t_delta = iQiMsg.dStartTime - AdcEnd.dStopTime;

                            if (t_delta <= 3.0)
                                t_CertReady.UpdateTestResult(TestResult.PASS);
                            else
                                t_CertReady.UpdateTestResult(TestResult.FAIL);
                            t_CertReady.UpdateTestDesc($"Measured t_CertReady is {StaticHelpers.FormatTime(t_delta, Units.MICRO)}");
                            ModuleHelperTPR.Map_TestResult_Timing(t_CertReady, AdcEnd.dStopTime, iQiMsg.dStartTime);
                            qITest.AddTest(t_CertReady);
                            // The same t_delta is also stored as a measurement keyed by the
                            // control message's start time with a milli prefix, while the
                            // description formats it with Units.MICRO.
                            testCase.m_MeasurementObj.Add(
                                ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.APX_GET_CERTIFICATE_Timing, AdcEnd?.dStartTime.ToString(),
                                                t_delta, Measurement_Unit.Time, Measurement_Unit_Prefix.Milli));
                        }
                        else
                        {
                            t_CertReady.UpdateTestResult(TestResult.BLANK);
                            t_CertReady.UpdateTestDesc("Unable to measure required timing measurements, verify setup and rerun");
                            qITest.AddTest(t_CertReady);
                        }
                    }
                    else
                    {
                        t_GetCert.UpdateTestResult(TestResult.BLANK);
                        t_GetCert.UpdateTestDesc("PTx failed to initiate CERTIFICATE");
                        qITest.AddTest(t_GetCert);
                    }
                }
                else
                {
                    t_GetCert.UpdateTestResult(TestResult.BLANK);
                    t_GetCert.UpdateTestDesc("Tester unable to initiate GET_CERTIFICATE");
                    qITest.AddTest(t_GetCert);
                }
            }
            catch (Exception ex)
            {
                // An exception, such as one from First() on an empty message list, is logged under
                // the ValidateTest label; sub-results added before it stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);

            }
            return m;
        }


        /// <summary>
        /// Builds the status message that the APX_RECT branch passes to waitforvalidMsgs: no
        /// elements and a code of 01, where the MPP branch passes 0.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElements = new List<StatusMessageElement>();

            return new StatusMessage(StatusMessageElements, 01);
        }

    }
}
