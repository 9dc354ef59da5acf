/*
 * Checks that a PTx supporting authentication answers GET_CERTIFICATE with a CERTIFICATE of the
 * expected version, and measures how soon its reply starts. ExecuteTestcase settles applicability
 * from the ESDF flag or a Yes/No prompt, then either marks NA or runs the PTXCertificate stream on
 * the MPP coil and keeps the captured messages as a single helper. ValidateTest sends that helper
 * to ValidateSubTest, which locates the request and response in the stream service's
 * authentication list and builds up to two sub-results on the case's result object. ValidateTest
 * depends on ExecuteTestcase having filled qIvalidationhelpers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataResultsModel;
using AppFrameWork;
using QiDataModelTPR;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    public class PTX_APX_TIM_005_MPP : TCExecutionAbstract
    {
        /* Function before Perform_User_Power_Reset() */
        public override void PreExecutionCheck()
        {

        }
        /* Function after perform user power reset */
        public override bool PreValidationCheck()
        {

            #region validations
            return true;
            #endregion
        }
        /* Function used to configure Esdf and Start service side usecase */
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // When this flag is already true, the Yes/No prompt is skipped entirely.
            bool UserSelection = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthenticationSupportFlag);
            DialogResult userInputResult = DialogResult.None;
            if (!UserSelection)
            {
                userInputResult = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "",
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                                    MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                if (userInputResult == DialogResult.Yes)
                    UserSelection = true;
            }
            if (UserSelection)
            {
                // The service is started before the selection check and stopped after it, so it
                // runs even when nothing is captured.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType AR = CoilType.MPP_Coil;
                    ObjComm.startTestCase_MPP((int)StreamType.PTXCertificate, AR, MPP_TestCase_Phase.Phase_0, true, true, null);
                    ObjComm.Pol_UserInteractions(TestAction.jamprd);
                    ObjComm.Pol_UserInteractions(TestAction.jampap, AR);
                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    // Captured messages are read once, after the wait, and stored as the single
                    // helper that ValidateTest reads at index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, AR));
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                // An NA verdict set here survives ValidateTest, which leaves NA untouched when no
                // helper exists.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }

            return bRetVal;
        }
        public override bool ValidateTest()
        {
            bool bFlag = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bFlag = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result after ValidateSubTest has added its sub-results to
                // this same object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NA)
            {
                // Reached only when nothing was captured and the case is not NA, for example when
                // the case was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bFlag;
        }

        /* function used to validate the actual values against expected values */
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            string subTestID = testCase.TestDetailsfromSpecVersion._testID;
            QITestResult qITest_0 = new QITestResult(subTestID + "Verify CERTIFICATE response", 0);
            QITestResult qITest_1 = new QITestResult(subTestID + "Verify t_CertReady", 1);
            QITestResult qITest_2 = new QITestResult(subTestID + "Verify t_CertTimeout", 2);
            try
            {
                /***********************************
                 * Certificate response */
                List<QIMsg> qIValidationHelper_MsgList = new List<QIMsg>();
                List<AuthMsg> authMsgList = ObjComm.m_StrmSrv.AuthMsgList;
                // Find takes the first GET_CERTIFICATE entry in list order; later repeats are
                // ignored.
                var GetCertificate = authMsgList.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE);
                if (GetCertificate != null)
                {
                    ModuleHelperTPR.Map_TestResult_Timing(qITest_0, GetCertificate.QiMsgs.First().dStartTime, GetCertificate.QiMsgs.Last().dStopTime);
                    // A null response leads to the NOT_EXECUTED branch below, and no ready-time
                    // sub-result is added.
                    var Certificate = ObjComm.objhelper.GetAuthMsgResponse(authMsgList, GetCertificate);
                    if (Certificate != null)
                    {
                        // Called again with the response's first start and last stop, after the
                        // request span was mapped above.
                        ModuleHelperTPR.Map_TestResult_Timing(qITest_0, Certificate.QiMsgs.First().dStartTime, Certificate.QiMsgs.Last().dStopTime);
                        // Only a version of exactly 2 passes; any other decoded value fails and is
                        // shown in the description.
                        double ProtocolVersion = Certificate.msgElements.GetMsgElement(MsgDecodedEnum.CERTIFICATEVERSION).DecodedVal;
                        /* Checking protocol version value in Certificate to be 2 */
                        if (ProtocolVersion == 2)
                            qITest_0.UpdateTestResult(TestResult.PASS);
                        else
                            qITest_0.UpdateTestResult(TestResult.FAIL);
                        qITest_0.UpdateTestDesc(string.Format("Authentication protocol version in Certificate is set to {0}", ProtocolVersion));
                        qITest.AddTest(qITest_0);

                        /***********************************
                         * Certificate Ready time */
                        qIValidationHelper_MsgList = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= GetCertificate.dStartTime && x.dStopTime <= Certificate.dStopTime);
                        // The window set above holds helper messages that start at or after the
                        // request's start and stop at or before the response's stop, so the ADC
                        // end and reply start are taken from this exchange only.
                        MsgType Msgtype = MsgType.AuthRespFSK_Coil1;
                        // If there is no AuthRespFSK_Coil1 whose second element is 3, AdcEnd is
                        // null and t_CertReady is reported as not executed.
                        QIMsg AdcEnd = qIValidationHelper_MsgList.Find(x => x.msgType == Msgtype && x.iMsgElements[1].DecodedVal == 3);
                        // Null when AdcEnd is null; otherwise the first extended identification or
                        // PrUnitary message that starts strictly after AdcEnd starts.
                        QIMsg startMsg = qIValidationHelper_MsgList.Find(x => AdcEnd != null && x.dStartTime > AdcEnd.dStartTime && (x.msgType == MsgType.PTxIdentificationExtendedPacket_1 || x.msgType == MsgType.PrUnitary_1));
                        if (AdcEnd == null || startMsg == null)
                        {
                            qITest_1.UpdateTestResult(TestResult.NOT_EXECUTED);
                            qITest_1.UpdateTestDesc("ADC_End or the CERTIFICATE response was not found");
                            qITest.AddTest(qITest_1);
                            // Leaving here keeps the version sub-result already added but skips
                            // the measurement entry.
                            return bRetVal;
                        }
                        // For example, AdcEnd stopping at 50.0 and startMsg starting at 54.0 gives
                        // 4.0, which exceeds the limit of 3 and fails.
                        double t_CertReady = startMsg.dStartTime - AdcEnd.dStopTime;
                        if (t_CertReady <= 3)
                            qITest_1.UpdateTestResult(TestResult.PASS);
                        else
                            qITest_1.UpdateTestResult(TestResult.FAIL);
                        qITest_1.UpdateTestDesc("Measured t_CertReady is " + t_CertReady.FormatTime(Units.MILLI));
                        // The sub-result's timing span is the same interval that was measured.
                        ModuleHelperTPR.Map_TestResult_Timing(qITest_1, AdcEnd.dStopTime, startMsg.dStartTime);
                        qITest.AddTest(qITest_1);
                        // Stores the measured gap with AdcEnd's stop time as text, once per
                        // successful measurement.
                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.AutheticationTimingmsmt,
                            AdcEnd.dStopTime.ToString(), t_CertReady));
                    }
                    else
                    {
                        qITest_0.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qITest_0.UpdateTestDesc("PTx failed to initiate CERTIFICATE");
                        qITest.AddTest(qITest_0);
                    }
                }
                else
                {
                    qITest_0.UpdateTestResult(TestResult.NOT_EXECUTED);
                    // Without a GET_CERTIFICATE entry, only qITest_0 is reported, with
                    // NOT_EXECUTED.
                    qITest_0.UpdateTestDesc(" Get certificate sequence was not found");
                    qITest.AddTest(qITest_0);
                }
            }
            catch (Exception ex)
            {
                // A thrown exception is only logged; results already added stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return bRetVal;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgElements = new List<StatusMessageElement>();
            StatusMessage retval = new StatusMessage(StatusMsgElements, 1);
            return retval;
        }
    }
}
