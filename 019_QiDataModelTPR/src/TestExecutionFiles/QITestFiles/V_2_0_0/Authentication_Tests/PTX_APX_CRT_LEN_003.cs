/*
 * Sets the tester's authentication HASH_ID field to 0x01 and CTX_LENGTH to 0x00, drives a session
 * with the PTx, and checks that the first CRT message returns a certificate chain segment of 1 to
 * 256 bytes. Applicability comes from the ESDF AuthenticationSupport flag or, if that is false,
 * from an operator prompt. Capture runs between Start_Service and Stop_Service, on coil B5 with
 * the MPP flow in binaries check mode and on coil A10 otherwise. ExecuteTestcase stores the
 * capture in qIvalidationhelpers for ValidateTest, which delegates the length check to
 * ValidateSubTest.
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
    public class PTX_APX_CRT_LEN_003 : TCExecutionAbstract
    {
        #region Abstract Class Override functions

        /// <summary>
        /// Nothing happens before execution, and PreValidationCheck always returns true;
        /// ExecuteTestcase alone decides applicability.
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
            bool isPTxSupprtingAuth = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthenticationSupport);
            DialogResult dr = DialogResult.None;
            // A false ESDF flag triggers an operator prompt, and only a Yes answer lets the test
            // run.
            if (!isPTxSupprtingAuth)
            {
                dr = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk,MessageBoxDefaultButton.Button1,MessageBoxOptions.DefaultDesktopOnly,true);
                if(dr==DialogResult.Yes)
                    isPTxSupprtingAuth = true;
            }
            if(isPTxSupprtingAuth)
            {
                // The service is started and stopped around the capture with the same test id. An
                // unselected case still passes through both calls, captures nothing, and ends as
                // Error in ValidateTest.
                ObjComm.Start_Service(testCase.TestId.ToString() ); // Calling start Service
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    // In binaries check mode the coil-B5 MPP session is started before the fields
                    // are written with the V2_0 calls. In the coil-A10 flow the fields are written
                    // before the session starts.
                    if (FWAppObj.FWHost.AppMode == AppModule.Binaries_Check_Of_Product_Package)
                    {
                        CoilType SelectedCoil = CoilType.coilB5;
                        ObjComm.startTestCase_MPP(3, CoilType.coilB5, MPP_TestCase_Phase.P14, true, true, null);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.HASH_ID, 0x01);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.CTX_LENGTH, 0x00);
                        // The stop and restart with the chosen coil follow the field writes, so
                        // the capture reflects the new configuration.
                        ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.coilNONE);
                        ObjComm.Pol_UserInteractions(TestAction.Start, SelectedCoil);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement> { }, 0));
                        // Exactly one helper is added per run; ValidateTest reads only entry 0.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, SelectedCoil));

                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.coilA10);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.HASH_ID, 0x01);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.CTX_LENGTH, 0x00);
                        ObjComm.StartTestCase_V_1_3(11, CoilType.coilA10, SectionID.POLICE, false, true, null, false, -1, true, 0, false, false, 3);
                        ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.coilNONE);
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.coilA10);
                        // The coil-A10 wait uses the ten-minute timing parameter and
                        // AddStatusMsgs, unlike the 300 and zero-count status message of the
                        // binaries flow.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.coilA10));

                    }

                }
                ObjComm.Stop_Service(testCase.TestId.ToString());   // Calling stop Service
            }
            else
            {
                // This FAIL survives ValidateTest, which only sets Error when nothing was captured
                // and the result is not already FAIL.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }


            return bRet;
        }
        public override bool ValidateTest()
        {
            bool bRet = false;
            // With a capture the sub-test runs. Without one, the result becomes Error unless it is
            // already FAIL.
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
        /// The check uses the authentication messages held by ObjComm.m_StrmSrv and adds its single
        /// child result to qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            QITestResult ValidateTest = new QITestResult("Verify the Length of Certificate Chain Segment");

            try
            {        
                List<AuthMsg> m_List = ObjComm.m_StrmSrv.AuthMsgList;
                // List.Find gives the first CRT message or null; later CRT messages are ignored.
                AuthMsg CRTMsg = m_List.Find(x => x.AuthMsgType == AuthenticationMsgType.CRT);
                if (CRTMsg != null)
                {
                    var CRT_Length = ObjComm.objhelper.GetQIdecodedElement(CRTMsg.msgElements, MsgDecodedEnum.CERT_CHAIN_SEGMENT);
                    // Passing needs 1 to 256 payload bytes inclusive. For example, 256 passes, 257
                    // fails, and a null element or a zero-byte payload also fails.
                    if (CRT_Length != null && CRT_Length.PayloadBytes.Count >= 1 && CRT_Length?.PayloadBytes.Count <=256)
                    {
                        ValidateTest.UpdateTestResult(TestResult.PASS);
                        ValidateTest.UpdateTestDesc($"Length of Certificate Chain Segment is {CRT_Length?.PayloadBytes.Count}");
                    }
                    else
                    {
                        ValidateTest.UpdateTestResult(TestResult.FAIL);
                        ValidateTest.UpdateTestDesc("Length of Certificate Chain Segment is not in between 1 and 256");
                    }
                    // Timing runs from the first Qi packet's start to the last packet's stop. An
                    // empty packet list throws in First(), so the catch runs and no child result
                    // is added.
                    ModuleHelperTPR.Map_TestResult_Timing(ValidateTest, CRTMsg.QiMsgs.First().dStartTime, CRTMsg.QiMsgs.Last().dStopTime);
                }
                else
                {
                    // A CRT message that never arrived is marked Error, separate from FAIL for a
                    // segment length out of range.
                    ValidateTest.UpdateTestResult(TestResult.Error);
                    ValidateTest.UpdateTestDesc("BSUT failed to send Certificate");
                }

                qITest.AddTest(ValidateTest);


            }
            catch (Exception ex)
            {
                // The exception only reaches the developer debug log; the child result is left out
                // of qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
                return bRet;
        }

        /// <summary>
        /// Builds the status message for the coil-A10 wait: no elements, with 1 as the second
        /// argument.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> message = new List<StatusMessageElement>();
            return new StatusMessage(message, 1);
        }

        #endregion
    }
}
