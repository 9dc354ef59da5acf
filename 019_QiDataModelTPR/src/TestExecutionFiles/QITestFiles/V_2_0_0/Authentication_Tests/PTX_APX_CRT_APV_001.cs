/*
 * Checks that a power transmitter reports an authentication protocol version of 1 in its
 * CERTIFICATE response. ExecuteTestcase reads the authentication-support flag from the ESDF
 * configuration and asks the user when that flag is false. It then runs either the MPP flow or the
 * coil-6 flow while the Authentication service is active, and stores the captured messages in
 * qIvalidationhelpers. ValidateTest must run after ExecuteTestcase: it hands the first stored
 * helper to ValidateSubTest, which reads the authentication message list from ObjComm.m_StrmSrv
 * and adds one sub-test to the case result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    /// <summary>
    /// PTX_APX_CRT_APV_001 Testcase execution
    /// </summary>
    public class PTX_APX_CRT_APV_001 : TCExecutionAbstract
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
            bool bResult = false;

            /*-> Step-1 => Get configuration from ESDF */
            bool bAuthSupport = AppController.projectConfiguration
                               .EsdfConfigurationModel
                               .TryExtractEsdfValue<bool>(ESDFElement.BSUT_AuthenticationSupport);
            // If ESDF value did not configured properly then show Ask user dialog
            DialogResult dr = DialogResult.None;
            // Only a Yes answer turns support on; a No leaves the flag false, so the case is
            // marked FAIL below as not applicable.
            if (!bAuthSupport)
            {
                dr = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (dr == DialogResult.Yes)
                    bAuthSupport = true;
            }
            /*<-Step-1*/

            if (bAuthSupport)
            {
                // The Authentication service starts before any tester action. It is stopped after
                // the flow even when the case is not selected, so this start is always paired with
                // the Stop_Service call below.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)ServiceModules.Authentication);
                if (testCase.TestResultObject.m_IsSelected)
                {/* EXECUTE TEST CASE IF SELECTED*/
                    // MPP mode uses coil 24 with the phase 7-8 MPP start; every other mode selects
                    // coil 6 and uses StartTestCase_V_1_3 with the null-coil section.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        /*MPP Operation*/
                        CoilType coiltype = CoilType.Coil24;
                        ObjComm.startTestCase_MPP(1, coiltype, MPP_TestCase_Phase.Mix_TC_Phase_7_8
                                                    , true, true);
                        // Perform GPP operations
                        ObjComm.Pol_UserInteractions(TestAction.RemovePTU, CoilType.Coil1, true, true);
                        // The receiver is removed and then placed in test position, so the
                        // exchange is captured from a fresh placement before the wait with limits
                        // 30 and 300.
                        ObjComm.Pol_UserInteractions(TestAction.PlaceInTestPos, coiltype, true, true);
                        //2. Wait for GPP to finish
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        // Only messages gathered after the wait are stored, and ValidateTest reads
                        // just the first entry of qIvalidationhelpers.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Ext_Power, coiltype));

                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Coil6, false, true);
                        ObjComm.StartTestCase_V_1_3(1, CoilType.Coil6, SectionID.S5_PTMC_Null_Coil, false, true);

                        ObjComm.Pol_UserInteractions(TestAction.RemovePTU, CoilType.Coil1, true, true);
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.PlaceInTestPos, CoilType.Coil6, true, true);

                        // This flow waits up to the ten-minute timing parameter and passes the
                        // empty status message built by AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Collecting Qi Messages Msgs to eveluate the tescase result
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Ext_Power, CoilType.Coil6));
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            }
            else
            {
                // ValidateTest keeps this FAIL, because it marks the case Aborted only when no
                // messages were captured and the result is not already FAIL.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return bResult;
        }

        public override bool ValidateTest()
        {
            bool bResult = false;
            // An empty helper list means ExecuteTestcase stored nothing, either because the case
            // was not selected or because authentication was not supported.
            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the case result after ValidateSubTest has added its sub-test to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bResult;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            // The sub-test name is the spec test ID followed by the check name, and its sub-test
            // number is 1.
            QITestResult _test01 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Certificate Version", 1);

            // Any exception, for example from First() on an empty QiMsgs list, is written to the
            // debug logger, and _test01 is then never added to qITest.
            try
            {
                // Messages come from the stream service's authentication list rather than from the
                // qIvalidationhelper argument, and Find takes the first CERTIFICATE in list order.
                List<AuthMsg> AuthMsgList = ObjComm.m_StrmSrv.AuthMsgList;
                /*Get Qi Messages and validate the same */
                //Certificate / Authentication version
                AuthMsg CertifcateResponse = AuthMsgList.Find(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATE);
                if (CertifcateResponse != null)
                {
                    QIMsgElement AuthProtocol_Version = ObjComm.objhelper.GetQIdecodedElement(CertifcateResponse.msgElements, MsgDecodedEnum.AuthProtocol_Version);

                    // A missing AuthProtocol_Version element makes the null-conditional comparison
                    // false, so it is reported as FAIL rather than skipped.
                    if (AuthProtocol_Version?.DecodedVal == 1)
                    {
                        _test01.UpdateTestResult(TestResult.PASS);
                        _test01.UpdateTestDesc("Authentication Protocol Version in the CERTIFICATE authentication response is 0x1");
                    }
                    else
                    {
                        _test01.UpdateTestResult(TestResult.FAIL);
                        _test01.UpdateTestDesc("Authentication Protocol Version in the CERTIFICATE authentication response is not 0x1");
                    }

                    // The timing spans from the start of the first Qi message to the stop of the
                    // last Qi message in the CERTIFICATE response.
                    ModuleHelperTPR.Map_TestResult_Timing(_test01, CertifcateResponse.QiMsgs.First().dStartTime, CertifcateResponse.QiMsgs.Last().dStopTime);

                }
                else
                {
                    // When no CERTIFICATE was captured at all, the result is Aborted rather than
                    // FAIL.
                    _test01.UpdateTestResult(TestResult.Aborted);
                    _test01.UpdateTestDesc("BSUT failed to send Certificate");
                }

                qITest.AddTest(_test01);
            }
            catch (System.Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString()); }
            return bResult;
        }

        /// <summary>
        /// Builds a status message with an empty element list for the coil-6 wait; the MPP flow
        /// builds its own with a second argument of 0.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgStsElement = new List<StatusMessageElement>();
            return new StatusMessage(msgStsElement);
        }
    }
}
