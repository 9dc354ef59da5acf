/*
 * Runs the CHALLENGE/CHALLENGE_AUTH timing test for PTx authentication. ExecuteTestcase confirms
 * applicability from the ESDF flag or an operator prompt, records a ping with the stream service
 * running, and saves the captured messages in qIvalidationhelpers. ValidateTest passes the first
 * saved helper to ValidateSubTest. ValidateSubTest finds the first CHALLENGE in the stream
 * service's authentication list and checks that its reply is CHALLENGE_AUTH with protocol version
 * 3. It then times the gap from an Auxiliary Data Control message to the next EPP query inside
 * that exchange, and appends each graded step to the case's result object as a numbered
 * sub-result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    public class PTX_APX_TIM_003 : TCExecutionAbstract
    {
        /// <summary>
        /// Does nothing; the authentication check happens in ExecuteTestcase.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Returns true unconditionally, leaving ValidateTest to handle the NA and empty-capture
        /// cases.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }


        public override bool ExecuteTestcase()
        {
            bool m = false;
            // Falls back to asking the operator when the ESDF says authentication is unsupported;
            // any answer other than Yes makes the case NA.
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
                // Start_Service and Stop_Service bracket the whole run, keyed by the test ID, and
                // both run even when the case is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString());

                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    // In MPP mode the MPP_MFG coil is started with the MPP phase and waited on
                    // with a fixed 300; otherwise the APX_RECT path below is used.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        CoilType coilType = CoilType.MPP_MFG;
                        ObjComm.startTestCase_MPP(18, coilType, MPP_TestCase_Phase.MM);
                        _ = ObjComm.Pol_UserInteractions(TestAction.SelectCoil, CoilType.INT_COIL);
                        _ = ObjComm.Pol_UserInteractions(TestAction.StartPing, coilType);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coilType));
                    }
                    else
                    {

                        // Coil selection on the tester API, the version 1.3 start with
                        // PRE_PWR_XFER, INT_COIL selection, a 500 wait and the ping run in this
                        // order before capture.
                        this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.APX_RECT);

                        ObjComm.StartTestCase_V_1_3(17, CoilType.APX_RECT, SectionID.PRE_PWR_XFER);

                        _ = ObjComm.Pol_UserInteractions(TestAction.SelectCoil, CoilType.INT_COIL);

                        ObjComm.WaitFor(500);

                        _ = ObjComm.Pol_UserInteractions(TestAction.StartPing, CoilType.APX_RECT);

                        // The capture waits with the ten-minute timing parameter; whatever
                        // Getupdatedmsgs returns afterwards becomes the helper validated later.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.APX_RECT));
                    }
                }

                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // Marks the case NA; because no helper is added, ValidateTest keeps this result.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }
            return m;
        }

        public override bool ValidateTest()
        {
            bool m = false;

            // Sub-results are produced only when ExecuteTestcase stored a helper; otherwise a
            // non-NA case becomes BLANK with a setup message.
            if (qIvalidationhelpers.Count > 0)
            {
                m = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if ((int)testCase.TestResultObject.TestResult != (int)TestResult.NA)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.BLANK);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }


            return m;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool m = false;
            QITestResult t_Challenge = new QITestResult("Verify CHALLENGE response", 0);
            QITestResult t_ChallengeAuthReady = new QITestResult("Verify t_ChallengeAuthReady", 1);
            QITestResult t_ChallengeAuthTimeout = new QITestResult("Verify t_ChallengeAuthTimeout", 2);
            List<QIMsg> QiMsglst;
            List<AuthMsg> authMsgs;
            double DecVal;
            double t_delta;
            try
            {
                QiMsglst = new List<QIMsg>();
                authMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // The first CHALLENGE found is the one graded; a missing CHALLENGE gives BLANK for
                // t_Challenge and skips the timing step.
                AuthMsg CHALLENGE = authMsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.CHALLENGE);
                if (CHALLENGE != null)
                {
                    ModuleHelperTPR.Map_TestResult_Timing(t_Challenge, CHALLENGE.QiMsgs.First().dStartTime, CHALLENGE.QiMsgs.Last().dStopTime);
                    // GetAuthMsgResponse pairs the CHALLENGE with its reply; a null reply, or one
                    // of another type, is recorded as BLANK rather than FAIL.
                    AuthMsg CHALLENGE_AUTH = ObjComm.objhelper.GetAuthMsgResponse(authMsgs, CHALLENGE);
                    if (CHALLENGE_AUTH != null && CHALLENGE_AUTH.AuthMsgType == AuthenticationMsgType.CHALLENGE_AUTH)
                    {
                        ModuleHelperTPR.Map_TestResult_Timing(t_Challenge, CHALLENGE_AUTH.QiMsgs.First().dStartTime, CHALLENGE_AUTH.QiMsgs.Last().dStopTime);
                        DecVal = CHALLENGE_AUTH.msgElements.GetMsgElement(MsgDecodedEnum.e_challenge_auth_protocol_version).DecodedVal;
                        // Example: a decoded CHALLENGE_AUTH protocol version of 3 passes, while 2
                        // fails; the value is written into the description.
                        if (DecVal == 0x03)
                            t_Challenge.UpdateTestResult(TestResult.PASS);
                        else
                            t_Challenge.UpdateTestResult(TestResult.FAIL);
                        t_Challenge.UpdateTestDesc($"Authentication protocol version in CHALLENGE is set to {DecVal}");
                        qITest.AddTest(t_Challenge);

                        // Messages are filtered to those lying entirely between CHALLENGE's start
                        // and CHALLENGE_AUTH's stop before the gap is searched.
                        QiMsglst = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= CHALLENGE.dStartTime && x.dStopTime <= CHALLENGE_AUTH.dStopTime);
                        // The gap starts at the first Auxiliary Data Control in that window whose
                        // first element decodes to zero and ends at the first EPP query starting
                        // after it; AdcEnd is checked inside the next lambda, so a missing control
                        // message gives a null query.
                        QIMsg AdcEnd = QiMsglst.Find(x => x.msgType == MsgType.Auxiliary_Data_Control && x.iMsgElements[0].DecodedVal == 0x00);
                        QIMsg iQiMsg = QiMsglst.Find(x => AdcEnd != null && x.dStartTime > AdcEnd.dStartTime && x.msgType == MsgType._QUERY_TYPE_EPP);
                        if (iQiMsg != null && AdcEnd != null)
                        {

                            // Example: a control message stopping at 20.0 and a query starting at
                            // 22.0 give a t_delta of 2.0 and PASS; a query at 23.1 gives 3.1 and
                            // FAIL against the 3.0 limit.
                            t_delta = iQiMsg.dStartTime - AdcEnd.dStopTime;

                            if (t_delta <= 3.0)
                                t_ChallengeAuthReady.UpdateTestResult(TestResult.PASS);
                            else
                                t_ChallengeAuthReady.UpdateTestResult(TestResult.FAIL);
                            t_ChallengeAuthReady.UpdateTestDesc($"Measured t_ChallengeAuthReady is {StaticHelpers.FormatTime(t_delta, Units.MICRO)}");
                            ModuleHelperTPR.Map_TestResult_Timing(t_ChallengeAuthReady, AdcEnd.dStopTime, iQiMsg.dStartTime);
                            qITest.AddTest(t_ChallengeAuthReady);
                            // t_delta is also recorded as a measurement, labelled with the control
                            // message's start time, under the measurement type named here.
                            testCase.m_MeasurementObj.Add(
                                ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.APX_GET_CERTIFICATE_Timing, AdcEnd?.dStartTime.ToString(),
                                                t_delta, Measurement_Unit.Time, Measurement_Unit_Prefix.Milli));
                        }
                        else
                        {
                            // BLANK here means the timing could not be measured; t_Challenge has
                            // already been added as PASS or FAIL by this point.
                            t_ChallengeAuthReady.UpdateTestResult(TestResult.BLANK);
                            t_ChallengeAuthReady.UpdateTestDesc("Unable to measure required timing measurements, verify setup and rerun");
                            qITest.AddTest(t_ChallengeAuthReady);
                        }
                    }
                    else
                    {
                        t_Challenge.UpdateTestResult(TestResult.BLANK);
                        t_Challenge.UpdateTestDesc("PTx failed to initiate CHALLENGE_AUTH");
                        qITest.AddTest(t_Challenge);
                    }
                }
                else
                {
                    t_Challenge.UpdateTestResult(TestResult.BLANK);
                    t_Challenge.UpdateTestDesc("Tester unable to initiate CHALLENGE");
                    qITest.AddTest(t_Challenge);
                }
            }
            catch (Exception ex)
            {
                // Any exception, for instance from First() on a reply with no segments, is logged
                // and ends validation with whatever sub-results were already added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);

            }
            return m;
        }


        /// <summary>
        /// Supplies the status message with no elements and code 01 that the APX_RECT capture waits
        /// with.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElements = new List<StatusMessageElement>();

            return new StatusMessage(StatusMessageElements, 01);
        }

    }
}
