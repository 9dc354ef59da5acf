/*
 * Runs and judges a transmitter authentication test that checks the authentication protocol
 * version carried in the DIGESTS response. ExecuteTestcase decides whether the test applies from
 * the ESDF setting or an operator prompt. It then turns tester caching on, captures one session
 * between Start_Service and Stop_Service, turns caching off and stores the capture in
 * qIvalidationhelpers. ValidateTest then passes the first stored helper to ValidateSubTest, which
 * checks that power transfer was reached, walks the Capabilities, DIGESTS, Capabilities response,
 * CHALLENGE and Challenge Auth exchange, and tests the version field. AddStatusMsgs supplies the
 * status shown while waiting for messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR;
using LordeLix;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    class TEST_PTX_APX_DIG_APV_001 : TCExecutionAbstract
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
            // blResult is never assigned, so false is returned on every path; outcomes are held in
            // testCase.TestResultObject and qIvalidationhelpers.
            bool blResult = false;
            // An ESDF authentication value of true skips the prompt; otherwise only a Yes answer
            // lets the capture run.
            var esdf_auth = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AUTHENTICATION);
            DialogResult _auth = DialogResult.None;
            if (!esdf_auth)
            {
                _auth = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                if (_auth == DialogResult.Yes)
                    esdf_auth = true;
            }
            if (esdf_auth)
            {
                #region 9.3.2 (Testcase Transmitter)
                ObjComm.Start_Service(testCase.TestId.ToString());
                // An unselected test adds no helper, so ValidateTest can report Tester_Problem for
                // it unless the result is already FAIL.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        CoilType _coilType = CoilType.Coil_1;
                        // Here caching is switched on after the MPP session starts, while on the
                        // other path it is switched on before StartTestCase_V_1_3; both paths
                        // switch it off once messages are collected.
                        ObjComm.startTestCase_MPP(1, _coilType, MPP_TestCase_Phase.PTx_APWR_TR_1);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.UserActionMessage, CoilType.FOD, true);
                        ObjComm.Pol_UserInteractions(TestAction.Analog_Ping, _coilType, true);
                        // MPP waits with 300 and an empty status, while the non-MPP path waits
                        // with the 5-minute delay and the status from AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestMode1, _coilType));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {

                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Coil_B, false, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.StartTestCase_V_1_3(1, CoilType.Coil_B, SectionID.Section_11, false, true);
                        ObjComm.Pol_UserInteractions(TestAction.UserActionMessage, CoilType.FOD, true);
                        ObjComm.Pol_UserInteractions(TestAction.Analog_Ping, CoilType.Coil_B, true);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestMode1, CoilType.Coil_B));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);

                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
                #endregion
            }
            else
            {
                // The FAIL set here matters because ValidateTest leaves a FAIL untouched when no
                // messages were captured.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return blResult;
        }

        public override bool ValidateTest()
        {
            bool blResult = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult qITestResult = testCase.TestResultObject;
                    // QINotEntered maps to BSUT_Not_Supported and skips the sub-test checks; any
                    // other state runs ValidateSubTest on the first helper.
                    if (qITestResult.TestResult == TestResult.QINotEntered)
                        qITestResult.TestResult = TestResult.BSUT_Not_Supported;
                    else
                        ValidateSubTest(qITestResult, qIvalidationhelpers[0]);
                }
                else
                {
                    if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Tester_Problem);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, and results set before the throw stay as
                // they are.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "TD_9_3_1_TEST_PTX_APX_DIG_APV_001-> ValidateTest()" + ex);
            }
            return blResult;
        }

        /// <summary>
        /// Returns false on every path; all reporting goes through sub-results added to testobj.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool blResult = false;
            // qITestResult9331 is reported only when power transfer is missing, qITestResult9333
            // only when DIGESTS is found, and qITestResult9332 whenever power transfer is reached.
            QITestResult qITestResult9331 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", 1);
            QITestResult qITestResult9332 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Flow with caching", 2);
            QITestResult qITestResult9333 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Authentication Protocol Version", 3);

            try
            {
                AuthenticationHelper objAuthHelper = new AuthenticationHelper();
                #region Step 9.3.1
                Phase_Type phase_Type = Phase_Type.Power_transfer_Phase;
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    phase_Type = Phase_Type.MPP_Power_transfer_phase;
                // A null phase means power transfer was never reached, and only qITestResult9331
                // is then reported, as Tester_Problem.
                QIPhaseControl onPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, phase_Type);
                if (onPhase != null)
                {
                    #region Step 9.3.2

                    // Nothing inside this block is checked unless the Capabilities message is
                    // found, and each lookup inside writes into qITestResult9332.
                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(qITestResult9332, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Capabilities, 0, true) != null)
                    {
                        // The message returned for DIGESTS drives the version check below.
                        AuthMsg fwmsg_AuthDigestsResp = ObjComm.objhelper.ValidateAuthExpectedMsgs(qITestResult9332, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Digest);
                        // CHALLENGE is checked only when the Capabilities response exists, and
                        // Challenge_Auth_Response only when the Challenge_Auth_Response_NRG
                        // message exists.
                        if (ObjComm.objhelper.ValidateAuthExpectedMsgs(qITestResult9332, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Capabilities_Response, 0, true) != null)
                            ObjComm.objhelper.ValidateAuthExpectedMsgs(qITestResult9332, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE);
                        if (ObjComm.objhelper.ValidateAuthExpectedMsgs(qITestResult9332, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_Auth_Response_NRG, 0, true) != null)
                            ObjComm.objhelper.ValidateAuthExpectedMsgs(qITestResult9332, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_Auth_Response);

                        if (fwmsg_AuthDigestsResp != null)
                        {
                            var _authPro = ObjComm.objhelper.GetQIdecodedElement(fwmsg_AuthDigestsResp.msgElements, MsgDecodedEnum.AUTH_PROTOCOL_VERSION);
                            // PASS needs the decoded AUTH_PROTOCOL_VERSION element to be present
                            // with value 1; a missing element, or any other value such as 2, gives
                            // FAIL.
                            if (_authPro != null && _authPro.ParamValue == 1)
                            {
                                qITestResult9333.UpdateTestResult(TestResult.PASS);
                                qITestResult9333.UpdateTestDesc("Authentication Protocol version is updated as 1 in DIGESTS response.");
                            }
                            else
                            {
                                qITestResult9333.UpdateTestResult(TestResult.FAIL);
                                qITestResult9333.UpdateTestDesc("Authentication Protocol version is not updated as 1 in DIGESTS response.");
                            }
                            
                            // Timing covers the DIGESTS response from its first packet start to
                            // its last packet stop; it is skipped when there are no packets.
                            if (fwmsg_AuthDigestsResp.QiMsgs != null && fwmsg_AuthDigestsResp.QiMsgs.Any())
                                ModuleHelperTPR.Map_TestResult_Timing(qITestResult9333, fwmsg_AuthDigestsResp.QiMsgs.First().dStartTime, fwmsg_AuthDigestsResp.QiMsgs.Last().dStopTime);

                            testobj.AddTest(qITestResult9333, true);
                        }
                        else
                        {
                            // A missing DIGESTS response sets the flow sub-result to FAIL, and the
                            // version sub-result is not reported.
                            qITestResult9332.UpdateTestResult(TestResult.FAIL);
                            qITestResult9332.UpdateTestDesc("DIGESTS response was not found in protocol.");
                            testobj.AddTest(qITestResult9332, true);

                        }
                    }

                    // UpdateSlotMaskFromDigest runs over the whole AuthMsgList whenever power
                    // transfer was reached, including when Capabilities was not found, and
                    // qITestResult9332 is added to testobj on that path as well.
                    ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);
                    testobj.AddTest(qITestResult9332, true);
                    #endregion
                }
                else
                {
                    qITestResult9331.UpdateTestResult(TestResult.Tester_Problem);
                    qITestResult9331.UpdateTestDesc("BSUT could not enter into Power Transfer phase, Verify the setup and rerun.");
                    testobj.AddTest(qITestResult9331, true);
                }
                #endregion

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "TD_9_3_1_TEST_PTX_APX_DIG_APV_001-> ValidateTest()" + ex);
            }

            return blResult;
        }

        /// <summary>
        /// Scans the phase messages in order and returns the first one whose type is among the
        /// listed digest types, or is a Device_Selection control packet, and that also has a
        /// decoded OPTIONS element. A matching message without OPTIONS is dropped and the scan
        /// continues. Null comes back when no match has OPTIONS or the list is empty.
        /// </summary>
        public QIMsg GetDiegestMessageFromList(QIPhaseControl qIPhase)
        {
            QIMsg expMsg = null;
            for (int index = 0; index < qIPhase.qIMsgs.Count; index++)
            {
                if (qIPhase.qIMsgs[index].msgType == MsgType.Digests_Power_Transfer_2 || //22
                    qIPhase.qIMsgs[index].msgType == MsgType.Digests_Power_Transfer_3 || //23
                    qIPhase.qIMsgs[index].msgType == MsgType.Digests_Wireless_Power_Transfer_3 || //38
                    qIPhase.qIMsgs[index].msgType == MsgType.Digests_Wireless_Power_Transfer_4 || //39
                    qIPhase.qIMsgs[index].msgType == MsgType.Digests_Wireless_Power_Transfer_4_With_Authentication || //54
                    qIPhase.qIMsgs[index].msgType == MsgType.Digests_Wireless_Power_Transfer_5_With_Authentication || //55
                    qIPhase.qIMsgs[index].msgType == MsgType.Digests_ExtendedID_Wireless_Power_Transfer_1 || //70
                    qIPhase.qIMsgs[index].msgType == MsgType.Digests_ExtendedID_Wireless_Power_Transfer_2 || //71
                    qIPhase.qIMsgs[index].msgType == MsgType.Digests_ExtendedID_Wireless_Power_Transfer_3 || //86
                    qIPhase.qIMsgs[index].msgType == MsgType.Digests_ExtendedID_Wireless_Power_Transfer_4 || //87
                    qIPhase.qIMsgs[index].msgType == MsgType.Digests_PeriodicXID_Wireless_Power_Transfer_1 || //102
                    qIPhase.qIMsgs[index].msgType == MsgType.Digests_PeriodicXID_Wireless_Power_Transfer_2 || //103
                    qIPhase.qIMsgs[index].msgType == MsgType.Digests_PeriodicXID_Wireless_Power_Transfer_3 || //118
                    (qIPhase.qIMsgs[index].msgType == MsgType.Device_Selection && qIPhase.qIMsgs[index].msgCategory == MsgCategory.Control_Packet)) // 119
                {
                    expMsg = qIPhase.qIMsgs[index];
                    QIMsgElement qimsgEle = ObjComm.objhelper.GetQIdecodedElement(qIPhase.qIMsgs[index].iMsgElements, MsgDecodedEnum.OPTIONS);
                    if (qimsgEle != null)
                    {
                        break;
                    }
                    else
                        expMsg = null;
                }
            }
            return expMsg;
        }
        /// <summary>
        /// Builds the status used by waitforvalidMsgs on the non-MPP path: a single Not_Regulated
        /// element with the operator texts for communication established and not yet established.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> l_strmElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Not_Regulated, false, 1);
            statusMessageElement.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            l_strmElements.Add(statusMessageElement);
            return new StatusMessage(l_strmElements, 3);
        }
    }

}
