/*
 * Configures the tester's authentication CTX_LENGTH field, runs a power session against the PTx,
 * captures the messages exchanged, and checks that the first certificate (CRT) message carries a
 * certificate chain segment of 1 to 64 bytes. ExecuteTestcase first decides whether the test
 * applies, using the ESDF AuthenticationSupport flag or an operator prompt. It then brackets the
 * capture between Start_Service and Stop_Service and picks a coil-B5 MPP path or a coil-A10 path
 * by application mode. Captured messages are queued in qIvalidationhelpers, so ExecuteTestcase
 * must run before ValidateTest, which hands off to ValidateSubTest for the length check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests;
using static AppFrameWork.Host;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    public class PTX_APX_CRT_LEN_001 : TCExecutionAbstract
    {
        #region Abstract Class Override functions

        /// <summary>
        /// Nothing is checked before execution, and PreValidationCheck always returns true, so
        /// whether the test applies is decided inside ExecuteTestcase.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bRet = false;
            // A false ESDF flag is not final: the operator is asked, and only a Yes answer turns
            // the test on.
            bool isPTxSupprtingAuth = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthenticationSupport);
            DialogResult dr = DialogResult.None;
            if (!isPTxSupprtingAuth)
            {
                dr = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk,MessageBoxDefaultButton.Button1,MessageBoxOptions.DefaultDesktopOnly,true);
                if(dr==DialogResult.Yes)
                    isPTxSupprtingAuth = true;
            }
            // Capture happens between Start_Service and Stop_Service, both keyed by the same test
            // id. Stop_Service also runs when the case is not selected; nothing is captured then,
            // and ValidateTest later reports Error.
            if(isPTxSupprtingAuth)
            {
                ObjComm.Start_Service(testCase.TestId.ToString() ); // Calling start Service
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    // Binaries check mode starts the MPP phase P14 session on coil B5 first and
                    // writes the field afterwards through the V2_0 call. The other branch uses
                    // coil A10 and configures the field before starting.
                    if (FWAppObj.FWHost.AppMode == AppModule.Binaries_Check_Of_Product_Package)
                    {
                        CoilType SelectedCoil = CoilType.coilB5;
                        ObjComm.startTestCase_MPP(3, CoilType.coilB5, MPP_TestCase_Phase.P14, true, true, null);
                        // 0x40 is 64, the same upper bound ValidateSubTest applies to the
                        // certificate chain segment length.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.CTX_LENGTH, 0x40);
                        // The stop and restart with the chosen coil are issued after the field is
                        // written, so the messages waited on below come from the session begun
                        // here.
                        ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.coilNONE);
                        ObjComm.Pol_UserInteractions(TestAction.Start, SelectedCoil);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement> { }, 0));
                        // Each branch queues exactly one helper built from the updated messages,
                        // and ValidateTest reads only index 0.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, SelectedCoil));

                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.coilA10);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.CTX_LENGTH, 0x40);
                        ObjComm.StartTestCase_V_1_3(11, CoilType.coilA10, SectionID.POLICE, false, true, null, false, -1, true, 0, false, false, 1);
                        ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.coilNONE);
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.coilA10);
                        // Unlike the binaries branch, this wait uses the ten-minute timing
                        // parameter and the status message from AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.coilA10));

                    }

                }
                ObjComm.Stop_Service(testCase.TestId.ToString());   // Calling stop Service
            }
            else
            {
                // Setting FAIL here matters: ValidateTest will find no helpers but keeps this FAIL
                // instead of overwriting it with Error.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }


            return bRet;
        }
        public override bool ValidateTest()
        {
            bool bRet = false;
            // There are three outcomes. A capture exists and is validated; or nothing was captured
            // and the result is not already FAIL, giving Error; or the FAIL from an unsupported
            // PTx is left as it is.
            if (qIvalidationhelpers.Count > 0)
            {
                bRet = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return bRet;
        }
        /// <summary>
        /// The verdict is taken from the authentication messages held by ObjComm.m_StrmSrv. It is
        /// recorded as one child result added to qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            QITestResult ValidateTest = new QITestResult("Verify the Length of Certificate Chain Segment");

            try
            {        
                List<AuthMsg> m_List = ObjComm.m_StrmSrv.AuthMsgList;
                // List.Find returns the first CRT message in list order, or null if there is none;
                // any later CRT messages are not examined.
                AuthMsg CRTMsg = m_List.Find(x => x.AuthMsgType == AuthenticationMsgType.CRT);
                if (CRTMsg != null)
                {
                    var CRT_Length = ObjComm.objhelper.GetQIdecodedElement(CRTMsg.msgElements, MsgDecodedEnum.CERT_CHAIN_SEGMENT);
                    // The check passes for a payload of 1 to 64 bytes inclusive. For example, 64
                    // bytes passes and 65 fails, and a missing element or an empty payload also
                    // fails.
                    if (CRT_Length != null && CRT_Length.PayloadBytes.Count >= 1 && CRT_Length?.PayloadBytes.Count <=64)
                    {
                        ValidateTest.UpdateTestResult(TestResult.PASS);
                        ValidateTest.UpdateTestDesc($"Length of Certificate Chain Segment is {CRT_Length?.PayloadBytes.Count}");
                    }
                    else
                    {
                        ValidateTest.UpdateTestResult(TestResult.FAIL);
                        ValidateTest.UpdateTestDesc("Length of Certificate Chain Segment is not in between 1 and 64");
                    }
                    // The timing spans from the start of the CRT message's first Qi packet to the
                    // stop of its last. An empty QiMsgs makes First() throw, so the catch runs and
                    // the child result is never added to qITest.
                    ModuleHelperTPR.Map_TestResult_Timing(ValidateTest, CRTMsg.QiMsgs.First().dStartTime, CRTMsg.QiMsgs.Last().dStopTime);
                }
                else
                {
                    // A missing CRT message is Error, which keeps it apart from FAIL, meaning a
                    // certificate arrived with an out-of-range length.
                    ValidateTest.UpdateTestResult(TestResult.Error);
                    ValidateTest.UpdateTestDesc("BSUT failed to send Certificate");
                }

                qITest.AddTest(ValidateTest);


            }
            catch (Exception ex)
            {
                // The exception is only written to the developer debug log, and no child result
                // reaches qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
                return bRet;
        }

        /// <summary>
        /// Builds the status message waited on in the coil-A10 path: an empty element list with 1
        /// as the second argument, whereas the binaries path passes 0.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> message = new List<StatusMessageElement>();
            return new StatusMessage(message, 1);
        }

        #endregion
    }
}
