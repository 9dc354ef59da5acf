/*
 * Sets the tester's authentication HASH_ID field to 0x00 and CTX_LENGTH to 0x10, runs a session
 * with the PTx, and checks that the first CRT message holds a certificate chain segment of 1 to 16
 * bytes. ExecuteTestcase decides applicability from the ESDF AuthenticationSupport flag, falling
 * back to an operator Yes/No prompt. It then brackets the capture between Start_Service and
 * Stop_Service and chooses the coil-B5 MPP flow in binaries check mode or the coil-A10 flow
 * otherwise. The captured messages go into qIvalidationhelpers, which ValidateTest reads
 * afterwards, so the two methods must run in that order.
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
    public class PTX_APX_CRT_LEN_002 : TCExecutionAbstract
    {
        #region Abstract Class Override functions

        /// <summary>
        /// No pre-execution work is done, and PreValidationCheck always returns true; the
        /// applicability test lives in ExecuteTestcase.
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
            // When the ESDF flag says no, the operator can still enable the test by answering Yes;
            // any other answer leaves it off.
            if (!isPTxSupprtingAuth)
            {
                dr = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk,MessageBoxDefaultButton.Button1,MessageBoxOptions.DefaultDesktopOnly,true);
                if(dr==DialogResult.Yes)
                    isPTxSupprtingAuth = true;
            }
            if(isPTxSupprtingAuth)
            {
                // Start_Service and Stop_Service bracket the capture under the same test id. If
                // the case is not selected, the service is started and stopped with nothing
                // captured, and ValidateTest reports Error.
                ObjComm.Start_Service(testCase.TestId.ToString() ); // Calling start Service
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    // The binaries check flow starts the coil-B5 MPP session before writing both
                    // fields with the V2_0 calls. The coil-A10 flow writes them before
                    // StartTestCase_V_1_3.
                    if (FWAppObj.FWHost.AppMode == AppModule.Binaries_Check_Of_Product_Package)
                    {
                        CoilType SelectedCoil = CoilType.coilB5;
                        ObjComm.startTestCase_MPP(3, CoilType.coilB5, MPP_TestCase_Phase.P14, true, true, null);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.HASH_ID, 0x00);
                        // 0x10 is 16, matching the upper bound ValidateSubTest accepts for the
                        // chain segment length.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.CTX_LENGTH, 0x10);
                        // Stopping and restarting with the selected coil after both fields are
                        // written means the awaited messages come from a session that begins after
                        // configuration.
                        ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.coilNONE);
                        ObjComm.Pol_UserInteractions(TestAction.Start, SelectedCoil);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement> { }, 0));
                        // One helper is queued per run, and ValidateTest uses only the first
                        // entry.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, SelectedCoil));

                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.coilA10);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.HASH_ID, 0x00);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.CTX_LENGTH, 0x10);
                        ObjComm.StartTestCase_V_1_3(11, CoilType.coilA10, SectionID.POLICE, false, true, null, false, -1, true, 0, false, false, 2);
                        ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.coilNONE);
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.coilA10);
                        // This wait uses the ten-minute timing parameter and AddStatusMsgs, while
                        // the binaries flow waits with 300 and a status message built with 0.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.coilA10));

                    }

                }
                ObjComm.Stop_Service(testCase.TestId.ToString());   // Calling stop Service
            }
            else
            {
                // Recording FAIL here stops ValidateTest from replacing the result with Error when
                // it finds no captured helpers.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }


            return bRet;
        }
        public override bool ValidateTest()
        {
            bool bRet = false;
            // A captured run is validated. With no capture, Error is set unless the result is
            // already FAIL from the unsupported-PTx branch, and that FAIL is kept.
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
        /// The outcome is read from ObjComm.m_StrmSrv's authentication message list and stored as
        /// one child result added to qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            QITestResult ValidateTest = new QITestResult("Verify the Length of Certificate Chain Segment");

            try
            {        
                List<AuthMsg> m_List = ObjComm.m_StrmSrv.AuthMsgList;
                // Only the first CRT message found by List.Find is checked; null means none was
                // received.
                AuthMsg CRTMsg = m_List.Find(x => x.AuthMsgType == AuthenticationMsgType.CRT);
                if (CRTMsg != null)
                {
                    var CRT_Length = ObjComm.objhelper.GetQIdecodedElement(CRTMsg.msgElements, MsgDecodedEnum.CERT_CHAIN_SEGMENT);
                    // The segment must hold 1 to 16 bytes inclusive. For example, 16 bytes passes,
                    // 17 fails, and an element that is absent or has no bytes also fails.
                    if (CRT_Length != null && CRT_Length.PayloadBytes.Count >= 1 && CRT_Length?.PayloadBytes.Count <=16)
                    {
                        ValidateTest.UpdateTestResult(TestResult.PASS);
                        ValidateTest.UpdateTestDesc($"Length of Certificate Chain Segment is {CRT_Length?.PayloadBytes.Count}");
                    }
                    else
                    {
                        ValidateTest.UpdateTestResult(TestResult.FAIL);
                        ValidateTest.UpdateTestDesc("Length of Certificate Chain Segment is not in between 1 and 16");
                    }
                    // The start time comes from the first Qi packet of the CRT message and the
                    // stop time from its last. With no packets, First() throws and the child
                    // result is skipped because the catch takes over.
                    ModuleHelperTPR.Map_TestResult_Timing(ValidateTest, CRTMsg.QiMsgs.First().dStartTime, CRTMsg.QiMsgs.Last().dStopTime);
                }
                else
                {
                    // No CRT message at all is Error, not FAIL; FAIL is kept for a certificate
                    // whose segment length is out of range.
                    ValidateTest.UpdateTestResult(TestResult.Error);
                    ValidateTest.UpdateTestDesc("BSUT failed to send Certificate");
                }

                qITest.AddTest(ValidateTest);


            }
            catch (Exception ex)
            {
                // The failure is only logged to the developer debug log; qITest gets no child
                // result in that case.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
                return bRet;
        }

        /// <summary>
        /// Supplies the status message for the coil-A10 wait: an empty element list paired with 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> message = new List<StatusMessageElement>();
            return new StatusMessage(message, 1);
        }

        #endregion
    }
}
