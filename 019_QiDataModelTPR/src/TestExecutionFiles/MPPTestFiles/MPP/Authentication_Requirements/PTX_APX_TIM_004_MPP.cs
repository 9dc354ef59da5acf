/*
 * Decides whether a PTx authentication timing case applies, captures a GET_DIGESTS exchange on the
 * MPP coil, and grades the DIGESTS reply. ExecuteTestcase reads the ESDF authentication flag, with
 * a Yes/No prompt as fallback. It then either marks the case NA or runs the stream between
 * Start_Service and Stop_Service, storing the captured messages as one validation helper.
 * ValidateTest passes that helper to ValidateSubTest, which takes the request and response from
 * the stream service's authentication list, checks the version and measures t_DigestReady.
 * ExecuteTestcase must run first, since only it fills qIvalidationhelpers.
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
    public class PTX_APX_TIM_004_MPP : TCExecutionAbstract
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
            bool UserSelection = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthenticationSupportFlag);
            DialogResult userInputResult = DialogResult.None;
            if (!UserSelection)
            {
                userInputResult = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "",
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                                    MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                // Any answer other than Yes keeps UserSelection false and leads to the NA branch.
                if (userInputResult == DialogResult.Yes)
                    UserSelection = true;
            }
            if (UserSelection)
            {
                // Stop_Service below is reached whether or not the case is selected, so each
                // Start_Service here is paired with a stop.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType AR = CoilType.MPP_Coil;
                    ObjComm.startTestCase_MPP((int)StreamType.PTXGetDigests, AR, MPP_TestCase_Phase.Phase_0, true, true, null);
                    // Caching stays on from just after the stream starts until the captured
                    // messages have been read into the helper.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                    ObjComm.Pol_UserInteractions(TestAction.jamprd);
                    ObjComm.Pol_UserInteractions(TestAction.jampap, AR);
                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    // Getupdatedmsgs is read once, after the wait; this becomes the only helper,
                    // and ValidateTest reads it as index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, AR));
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                // When no helper exists, ValidateTest checks for NA, so this result and
                // description are not overwritten with NOT_EXECUTED.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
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
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NA)
            {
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
            // The check name is appended straight onto the spec test ID, with no separator.
            QITestResult qITest_0 = new QITestResult(subTestID + "Verify DIGESTS response", 0);
            QITestResult qITest_1 = new QITestResult(subTestID + "Verify t_DigestReady", 1);
            QITestResult qITest_2 = new QITestResult(subTestID + "Verify t_DigestTimeout", 2);
            try
            {
                /***********************************
                 * Digest response */
                List<QIMsg> qIValidationHelper_MsgList = new List<QIMsg>();
                // Request and response come from the stream service's authentication list, not
                // from the helper argument; the helper's messages are used only for the ready-time
                // window.
                List<AuthMsg> authMsgList = ObjComm.m_StrmSrv.AuthMsgList;
                var GetDigest = authMsgList.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_DIGESTS);
                if (GetDigest != null)
                {
                    // Timing is mapped to the request span here and again to the response span
                    // once a response is found; First and Last on an empty QiMsgs throw and end in
                    // the catch below.
                    ModuleHelperTPR.Map_TestResult_Timing(qITest_0, GetDigest.QiMsgs.First().dStartTime, GetDigest.QiMsgs.Last().dStopTime);
                    var Digest = ObjComm.objhelper.GetAuthMsgResponse(authMsgList, GetDigest);
                    if (Digest != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Timing(qITest_0, Digest.QiMsgs.First().dStartTime, Digest.QiMsgs.Last().dStopTime);
                        // Only a version of exactly 1 passes; the decoded value is written into
                        // the description in both cases.
                        double ProtocolVersion = Digest.msgElements.GetMsgElement(MsgDecodedEnum.DIGESTVERSION).DecodedVal;
                        /* Checking protocol version value in Digest to be 1 */
                        if (ProtocolVersion == 1)
                            qITest_0.UpdateTestResult(TestResult.PASS);
                        else
                            qITest_0.UpdateTestResult(TestResult.FAIL);
                        qITest_0.UpdateTestDesc(string.Format("Authentication protocol version in DIGESTS is set to {0}", ProtocolVersion));
                        qITest.AddTest(qITest_0);

                        /***********************************
                         * Digest Ready time */
                        qIValidationHelper_MsgList = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= GetDigest.dStartTime && x.dStopTime <= Digest.dStopTime);
                        // The window set just above keeps helper messages that start no earlier
                        // than the request and stop no later than the response, so both searches
                        // below look only inside that exchange.
                        MsgType Msgtype = MsgType.AuthRespFSK_Coil1;
                        // AdcEnd is the first AuthRespFSK_Coil1 message whose second element
                        // decodes to 3; if it or the next matching message is missing,
                        // t_DigestReady is reported as not executed.
                        QIMsg AdcEnd = qIValidationHelper_MsgList.Find(x => x.msgType == Msgtype && x.iMsgElements[1].DecodedVal == 3);
                        // The AdcEnd check inside the predicate makes startMsg null whenever
                        // AdcEnd is null; otherwise startMsg is the first message in list order
                        // that starts strictly after AdcEnd and is an extended identification or
                        // PrUnitary packet.
                        QIMsg startMsg = qIValidationHelper_MsgList.Find(x => AdcEnd != null && x.dStartTime > AdcEnd.dStartTime && (x.msgType == MsgType.PTxIdentificationExtendedPacket_1 || x.msgType == MsgType.PrUnitary_1));
                        if (AdcEnd == null || startMsg == null)
                        {
                            qITest_1.UpdateTestResult(TestResult.NOT_EXECUTED);
                            qITest_1.UpdateTestDesc("ADC_End or the DIGESTS response was not found");
                            qITest.AddTest(qITest_1);
                            // qITest_0 is already added, so the case keeps its version result next
                            // to this NOT_EXECUTED sub-result and records no measurement.
                            return bRetVal;
                        }
                        // Gap from AdcEnd's stop to startMsg's start: a stop at 100.0 and a start
                        // at 102.5 give 2.5, which passes; exactly 3 also passes.
                        double t_DigestReady = startMsg.dStartTime - AdcEnd.dStopTime;
                        if (t_DigestReady <= 3)
                            qITest_1.UpdateTestResult(TestResult.PASS);
                        else
                            qITest_1.UpdateTestResult(TestResult.FAIL);
                        qITest_1.UpdateTestDesc("Measured t_DigestReady is " + t_DigestReady.FormatTime(Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Timing(qITest_1, AdcEnd.dStopTime, startMsg.dStartTime);
                        qITest.AddTest(qITest_1);
                        // A measurement is recorded only when both messages were found, keyed by
                        // AdcEnd's stop time as text.
                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.AutheticationTimingmsmt,
                            AdcEnd.dStopTime.ToString(), t_DigestReady));
                    }
                    else
                    {
                        qITest_0.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qITest_0.UpdateTestDesc("PTx failed to initiate DIGESTS");
                        qITest.AddTest(qITest_0);
                    }
                }
                else
                {
                    qITest_0.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qITest_0.UpdateTestDesc("Get Digest request sequence was not found");
                    qITest.AddTest(qITest_0);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; sub-results added before the failure stay on qITest,
                // and nothing is rethrown.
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
