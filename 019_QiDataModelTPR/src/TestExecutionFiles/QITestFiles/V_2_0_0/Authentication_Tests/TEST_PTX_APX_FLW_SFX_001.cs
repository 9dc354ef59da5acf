/*
 * Checks that a PTx supporting authentication goes through the authentication flow once the
 * expected power phase is reached. ExecuteTestcase confirms support from the ESDF configuration or
 * by asking the operator. It then captures messages with either the production MPP sequence on
 * Coil_8 or the Coil_6 sequence, and stores them in qIvalidationhelpers. ValidateTest passes the
 * first captured set to ValidateSubTest, which puts the authentication ping checks into one row
 * and the Challenge_Auth signature status into another. An unsupported PTx is failed during
 * execution, and ValidateTest keeps that outcome.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using TelroTra;
using QiDataModelTPR;
using QiDataResultsModel;
using QiDataModelTPR;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    class TEST_PTX_APX_FLW_SFX_001 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            // no preExecution check is mentioned;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool _bTCPostProcess = false;
            // When the configuration does not report support, a Yes from the operator overrides
            // it; any other answer leads to the not-applicable failure below.
            bool isAuthSupported = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.qi_auth_support);
            DialogResult dlgresult = DialogResult.None;
            if (isAuthSupported == false)
            {
                dlgresult = FWAppObj.FWHost.ShowMessage(
                        $"Does PTx supports Authentication?", "",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk,
                        MessageBoxDefaultButton.Button1);
                if (dlgresult == DialogResult.Yes)
                    isAuthSupported = true;
            }
            if (isAuthSupported)
            {
                // The service is started and stopped around the capture even when the test case is
                // not selected, in which case no messages are collected.
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // validate start message
                    if (AppFWObj.FWHost.AppMode == AppModule.Production)
                    {
                        // Production runs use the MPP start at NEG_ID on Coil_8 with an empty
                        // status list, so the wait does not track any particular message.
                        CoilType coil = CoilType.Coil_8;
                        ObjComm.startTestCase_MPP(1, coil, MPP_TestCase_Phase.NEG_ID, true, true, null);
                        ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Coil_Other, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.Remove, coil, true, true, false);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoSubTest, coil));
                    }
                    else
                    {
                        // activate coil
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Coil_6, false, true);
                        // Other modes select Coil_6 and wait using AddStatusMsgs, which expects a
                        // Service message.
                        ObjComm.StartTestCase_V_1_3(1, CoilType.Coil_6);
                        ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Coil_Other, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Coil_6, true, true, false);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoSubTest, CoilType.Coil_6));
                    }
                }

                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication", Constants.TestResult_Type.TC_Description);
                // ValidateTest checks for this MANUALLY_TEST_FAIL, so the not-applicable
                // description is not overwritten by its AUTO_FAIL message.
                testCase.TestResultObject.UpdateTestResult(TestResult.MANUALLY_TEST_FAIL);
            }
            return _bTCPostProcess;
        }

        /// <summary>
        /// Returns false on every path; the outcome is recorded in the result object, not in the
        /// return value.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bErrorResult = false;
            try
            {
                if (this.qIvalidationhelpers.Count > 0)
                {
                    var qiTestResult = this.testCase.TestResultObject;
                    // A MANUAL result is reset to NotCompleted instead of being graded.
                    if (qiTestResult.TestResult == TestResult.MANUAL)
                    {
                        qiTestResult.TestResult = TestResult.NotCompleted;
                    }
                    else
                        ValidateSubTest(qiTestResult, this.qIvalidationhelpers[0]);
                }
                else if (this.testCase.TestResultObject.TestResult != TestResult.MANUALLY_TEST_FAIL)
                {
                    // With no collected messages and no earlier failure, the capture is treated as
                    // incomplete.
                    this.testCase.TestResultObject.UpdateTestResult(TestResult.AUTO_FAIL);
                    this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run",
                       Constants.TestResult_Type.TC_Description);
                }
            }
            catch (Exception ex)
            {
                AppFWObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"TD_9_2_1_{nameof(TEST_PTX_APX_FLW_SFX_001)}-> ValidateTest()" + ex?.ToString());
            }
            return bErrorResult;
        }

        /// <summary>
        /// Adds the Challenge_Auth row only when the first ping check succeeds, and the simple-flow
        /// row whenever the expected phase exists. The power-transfer row is added only when that
        /// phase is missing.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool bTeskstatus = false;
            try
            {
                var ptc_helper = new AuthenticationHelper();
                var s1_TestResult = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate Power transfer phase",1);
                var s2_TestResult = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate Simple-flow", 2);
                var s3_TestResult = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate Challenge_Auth Signature", 3);
                var qIphase_Type = Phase_Type.Power_transfer_Phase;
                // Production captures are searched for the PP phase instead of
                // Power_transfer_Phase.
                if (AppFWObj.FWHost.AppMode == AppModule.Production)
                {
                    qIphase_Type = Phase_Type.PP;
                }
            
                var Neg = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, qIphase_Type);

                if (Neg != null)
                {
                    // The PING_Requested result gates the rest of the ping checks and the
                    // signature row; without it, only the slot mask update and the simple-flow row
                    // follow.
                    var auth_Pings_Status = ObjComm.objhelper.ValidateAuthExpectedMsgs(s2_TestResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Authentication_PING_Requested);
                    if (auth_Pings_Status != null)
                    {
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(s2_TestResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Authentication_PING_REQUEST);

                        // The PING check runs only after a PING_Response was found, while the
                        // signature check below runs either way.
                        var auth_response_Status = ObjComm.objhelper.ValidateAuthExpectedMsgs(s2_TestResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Authentication_PING_Response);
                        // validate first authentication ping response
                        if (auth_response_Status != null)
                        {
                            ObjComm.objhelper.ValidateAuthExpectedMsgs(s2_TestResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Authentication_PING);
                        }
                        // validate Signature in 'Challenge_Auth' message
                        var authmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == AppFrameWork.Auth_Pkt_Type.Challenge_Auth);
                        if (authmsg != null)
                        {
                            // A PASS status passes row 3, any other status fails it, and the
                            // status is written into the description.
                            if (authmsg.AuthStat == Auth_Status.PASS) s3_TestResult.UpdateTestResult(TestResult.PASS);
                            else s3_TestResult.UpdateTestResult(TestResult.MANUALLY_TEST_FAIL);
                            s3_TestResult.UpdateTestDesc($"Signature contained in Challenge_Auth is {authmsg.AuthStat}");
                            ModuleHelperTPR.Map_TestResult_Timing(s3_TestResult, authmsg.dStartTime, authmsg.dStopTime);
                            testobj.AddTest(s3_TestResult);
                        }
                        else
                        {
                            s3_TestResult.UpdateTestResult(TestResult.MANUALLY_TEST_FAIL);
                            s3_TestResult.UpdateTestDesc("Challenge_Auth signature was not found");
                            testobj.AddTest(s3_TestResult);
                        }
                    }
                    // update slot mask
                    ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);

                    // The slot mask is updated from the digest before this row is added, and the
                    // row is added whether or not the ping checks succeeded.
                    testobj.AddTest(s2_TestResult);
                }
                else
                {
                    s1_TestResult.UpdateTestResult(TestResult.AUTO_FAIL);
                    s1_TestResult.UpdateTestDesc($"BSUT could not enter into Power Transfer phase, Verify the setup and rerun.");
                    testobj.AddTest(s1_TestResult);
                }
            }
            catch (Exception ex)
            {
                AppFWObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"TD_9_2_1_{nameof(TEST_PTX_APX_FLW_SFX_001)}-> ValidateSubTest1()" + ex?.ToString());
            }
            return bTeskstatus;
        }

        /// <summary>
        /// Expects one Service message; the texts tell the operator whether communication with the
        /// BSUT has been established.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var list = new List<StatusMessageElement>();
            var statussMessageElement = new StatusMessageElement(MsgType.Service, false, 1);
            statussMessageElement.strReceivedExpData = "Tester established Communication with BSUT.";
            statussMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            list.Add(statussMessageElement);
            return new StatusMessage(list, 3);
        }
    }
}
