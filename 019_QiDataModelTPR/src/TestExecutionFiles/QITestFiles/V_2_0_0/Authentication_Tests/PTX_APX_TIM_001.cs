/*
 * Checks the authentication digest exchange and its timing. The GET_DIGESTS request must be
 * answered by DIGESTS with protocol version 1. t_DigestReady is measured from the end of an AdcMag
 * message with first element 0x00 to the start of a later Select message with first element 0x10.
 * ExecuteTestcase follows the same support check, capture and qIvalidationhelpers pattern as the
 * other authentication tests, and on the non-multi-protocol path it enables caching only around
 * the capture. ValidateSubTest takes authentication messages from ObjComm.m_StrmSrv.AuthMsgList
 * and raw frames from the helper's qIMsgs, then records sub-results and a measurement on testCase.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using System.Windows.Forms;
using QiDataResultsModel;
using TelroTraTPR;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    /// <summary>
    /// Class define the execution process and validation process of the test case.
    /// </summary>
    public class PTX_APX_TIM_001 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;
            // If the ESDF lookup reports no support, the operator's Yes answer still enables the
            // test.
            bool IsAuthenticationSupported = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.Dut_SupportsAuthentication);
            DialogResult isAuthSupported = DialogResult.None;
            if (!IsAuthenticationSupported)
            {
                isAuthSupported = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo);
                if (isAuthSupported == DialogResult.Yes)
                    IsAuthenticationSupported = true;
            }
            if (IsAuthenticationSupported)
            {
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.TesterMultiProtocol)
                    {
                        CoilType coiltype = CoilType.PhoneCoilPRUT;
                        // Unlike the CHALLENGE test, this multi-protocol start passes a timeout of
                        // 0.
                        ObjComm.startTestCase_MPP(TestCaseEnum.PTX_APX_TIM_001, coiltype, MPP_TestCase_Phase.PTx_Present_Run, reinitializesensor: true, GetFullMessages: true, timeout: 0);
                        ObjComm.Pol_UserInteractions(TestAction.PowerOn, CoilType.PhoneCoilIBSA, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.LPMode, coiltype, true, true);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CoreMandatory, coiltype));
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.PhoneCoilIBSB);
                        // Caching is switched on before the test starts and switched off only
                        // after the captured messages are stored in qIvalidationhelpers.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                        ObjComm.StartTestCase_V_1_3(testCase.TestCaseEnum, CoilType.PhoneCoilIBSB, SectionID.PTXAuthChanllge
                            , true, true);
                        ObjComm.Pol_UserInteractions(TestAction.PowerOn, CoilType.PhoneCoilIBSA, true, true);
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.LPMode, CoilType.PhoneCoilIBSB, true, true);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CoreMandatory, CoilType.PhoneCoilIBSB));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            // result is never assigned, so false is always returned; the outcome lives in
            // testCase.TestResultObject.
            return result;
        }

        /// <summary>
        /// Validation of the test case
        /// </summary>
        /// <returns> Validation Result</returns>
        public override bool ValidateTest()
        {
            bool result = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated, and ValidateSubTest returns false on every
                // path.
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // A FAIL set earlier for an unsupported PTx is kept; any other result becomes
                // SystemError when nothing was captured.
                if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.SystemError);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return result;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            QITestResult DIGEST = new QITestResult("Verify DIGESTS response", 0);
            QITestResult t_DigestReady = new QITestResult("Verify t_DigestReady", 1);
            QITestResult t_DigestTimeout = new QITestResult("Verify t_DigestTimeout", 2);
            try
            {
                List<QIMsg> qIMsgs = new List<QIMsg>();
                var AuthCapability = ObjComm.m_StrmSrv.AuthMsgList;
                // The first GET_DIGESTS in the list is used.
                AuthMsg GetDigest = AuthCapability.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_DIGESTS);
                if (GetDigest != null)
                {
                    // DIGEST timing is first mapped to the GET_DIGESTS span and mapped again below
                    // to the DIGESTS span once a response is found.
                    ModuleHelperTPR.Map_TestResult_Timing(DIGEST, GetDigest.QiMsgs.First().dStartTime, GetDigest.QiMsgs.Last().dStopTime);
                    AuthMsg Digest = ObjComm.objhelper.GetAuthMsgResponse(AuthCapability, GetDigest);
                    // A reply that is not DIGESTS is treated the same as no reply, as SystemError.
                    if (Digest != null && Digest.AuthMsgType == AuthenticationMsgType.DIGESTS)
                    {
                        ModuleHelperTPR.Map_TestResult_Timing(DIGEST, Digest.QiMsgs.First().dStartTime, Digest.QiMsgs.Last().dStopTime);
                        double protocolVersion = Digest.msgElements.GetMsgElement(MsgDecodedEnum.AuthProtocolVersion).DecodedVal;
                        // Only an exact protocol version of 1 passes, so 2 gives FAIL with the
                        // value shown in the description.
                        if (protocolVersion == 1)
                            DIGEST.UpdateTestResult(TestResult.PASS);
                        else
                            DIGEST.UpdateTestResult(TestResult.FAIL);
                        DIGEST.UpdateTestDesc(string.Format("Authentication protocol version in DIGESTS is set to {0}", protocolVersion));
                        qITest.AddTest(DIGEST);
                        // The window is inclusive: a frame must start no earlier than GET_DIGESTS
                        // starts and stop no later than DIGESTS stops, so frames straddling either
                        // edge are excluded.
                        qIMsgs = qIvalidationhelper.qIMsgs.FindAll(x => ((x.dStartTime >= GetDigest.dStartTime) && (x.dStopTime <= Digest.dStopTime)));
                        //Update check to get Select_ cmds transmitted by the Tester after Transparent mode
                        QIMsg AdcEnd = qIMsgs.Find((x => (x.msgType == MsgType.AdcMag) && (x.iMsgElements[0].DecodedVal == 0x00)));
                        // The Select search runs only when AdcEnd exists, and it compares against
                        // AdcEnd's start time, not its stop.
                        QIMsg selectIdle = AdcEnd != null ? qIMsgs.Find((x => (x.dStartTime > AdcEnd.dStartTime) && (x.msgType == MsgType.Select_Msg) && (x.iMsgElements[0].DecodedVal == 0x10))) : null;

                        if (selectIdle != null && AdcEnd != null )
                        {
                            // The gap runs from AdcEnd's stop to the Select frame's start. For
                            // example, a stop at 120.0 and a start at 122.5 give 2.5, which passes
                            // the limit of 3, while 3.2 would fail.
                            double measure = selectIdle.dStartTime - AdcEnd.dStopTime;
                            if(measure <= 3)
                                t_DigestReady.UpdateTestResult(TestResult.PASS);
                            else
                                t_DigestReady.UpdateTestResult(TestResult.FAIL);
                            t_DigestReady.UpdateTestDesc("Measured t_DigestReady is " + measure.FormatTime(Units.Milli_Secs));
                            ModuleHelperTPR.Map_TestResult_Timing(t_DigestReady, AdcEnd.dStopTime, selectIdle.dStartTime);
                            qITest.AddTest(t_DigestReady);
                            // The value is stored with AdcEnd's stop time as a string label and
                            // unit second with milli prefix, matching the Milli_Secs formatting
                            // above.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_DigestReady, AdcEnd.dStopTime.ToString(), measure, Measurement_Unit.Second, Measurement_Unit_Prefix.Milli));
                        }
                        else
                        {
                            // If either AdcEnd or the Select frame is missing, the measurement is
                            // SystemError rather than FAIL.
                            t_DigestReady.UpdateTestResult(TestResult.SystemError);
                            t_DigestReady.UpdateTestDesc("Unable to measure required timing measurements, verify setup and rerun");
                            qITest.AddTest(t_DigestReady);
                        }

                    }
                    else
                    {
                        DIGEST.UpdateTestResult(TestResult.SystemError);
                        DIGEST.UpdateTestDesc("PTx failed to initiate DIGESTS");
                        qITest.AddTest(DIGEST);
                    }
                }
                else
                {
                    DIGEST.UpdateTestResult(TestResult.SystemError);
                    DIGEST.UpdateTestDesc("Tester unable to initiate GET_DIGEST");
                    qITest.AddTest(DIGEST);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged at Info level. Sub-results already added to qITest
                // stay, and no result is set for the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return result;
        }
        /// <summary>
        /// Returns a StatusMessage with an empty element list and 1, used only by the
        /// non-multi-protocol wait.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstMsgs = new List<StatusMessageElement>();
            StatusMessage strElement = new StatusMessage(lstMsgs, 1);
            return strElement;

        }
    }
}
