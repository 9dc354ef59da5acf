/*
 * Runs an authentication test that sends GET_DIGESTS with the ones' complement of a slot mask
 * recorded by an earlier digest test, and expects a two-byte DIGESTS reply. ExecuteTestcase checks
 * applicability as the other authentication tests do, but captures messages only when
 * LordeLix.QIHelper reports a recorded mask; otherwise it prompts the user to run a digest test
 * first. ValidateTest waives or validates the single capture, or reports insufficient data.
 * ValidateSubTest requires power transfer, then checks for GET_DIGESTS and DIGESTS and compares
 * the DIGESTS payload length with 2.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    class TEST_PTX_APX_DIG_SRM_003_MPP : TCExecutionAbstract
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
            bool bRetVal = false;

            // As in the other authentication tests, the prompt appears only when the configuration
            // flag is false.
            bool AuthenticationSt = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.getDeviceAuthenticationEnabled);
            DialogResult result = DialogResult.None;
            if (!AuthenticationSt)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                if (result == DialogResult.Yes)
                    AuthenticationSt = true;
            }
            if (AuthenticationSt == true)
            {
                // The service is stopped below on every path, including when the mask is missing
                // and nothing is captured.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // A mask must already be recorded, because the mask sent here is derived from
                    // iSlotMaskVal. Without one the user is told to run a digest test first, no
                    // capture is added, and ValidateTest reports insufficient data.
                    if (LordeLix.QIHelper.IsSlotMaskUpdated == true)
                    {
                        CoilType coilType = CoilType.NOTLOADED_COIL;
                        ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.MPP_DIGEST_RESPONSE_AND_COMMUNICATION_HOST_INITIATED, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        // Sends the ones' complement of the recorded mask, computed by
                        // GetSlotMaskOnesComplement, in place of a fixed mask.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(ObjComm.objhelper.GetSlotMaskOnesComplement(LordeLix.QIHelper.iSlotMaskVal));
                        ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.TxNotFound);
                        ObjComm.Pol_UserInteractions(TestAction.Adjust, coilType);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount);
                        // Exactly one capture is stored; ValidateTest validates index 0 only.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.comp3_4_2_1, coilType));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                        FWAppObj.FWHost.ShowMessage("Slot Mask was not recorded, Please run any other test case which gives DIGEST response to record slot mask[Eg:9.3.3] then execute TD 9.3.4 test case");
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.R_NOT_APPL);
            }

            return bRetVal;
        }
        public override bool ValidateTest()
        {

            bool bRetVal = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult qITest = testCase.TestResultObject;

                    // A test still at R_NOT_EXEC is waived without any message checks.
                    if (qITest.TestResult == TestResult.R_NOT_EXEC)
                        qITest.TestResult = TestResult.R_WAIVED;
                    else
                        ValidateSubTest(qITest, qIvalidationhelpers[0]);
                }
                else
                {
                    // R_NOT_APPL set during execution is preserved; every other state with no
                    // capture becomes insufficient data.
                    if (testCase.TestResultObject.TestResult != TestResult.R_NOT_APPL)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.R_INSUFFICIENT_DATA);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "TD_9_3_4_TEST_PTX_APX_DIG_SRM_003-> ValidateTest()" + ex);
            }
            return bRetVal;
        }
        /// <summary>
        /// Reports up to three sub-results: the power-transfer failure alone, or the DIGESTS byte
        /// count followed by the GET_DIGESTS and DIGESTS result.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            ElteNor.AuthenticationHelper authenticationHelper = new ElteNor.AuthenticationHelper();

            QITestResult qITest_0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", 1);
            QITestResult GetDigests = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate GET_DIGESTS and DIGESTS", 2);
            QITestResult testresult_DB = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Digest Byte Count", 3);
            try
            {
                Phase_Type powerTransterPhase = Phase_Type.CONTRACT_POWER;
                // A null phase means power transfer was not reached, and only qITest_0 is
                // reported.
                QIPhaseControl qIphaseControls2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, powerTransterPhase, 0);
                if (qIphaseControls2 != null)
                {
                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(GetDigests, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.qiDigestRequest) != null)
                    {
                        // GetDigests is handed to both the request lookup and this response
                        // lookup, so the two checks report into one sub-result.
                        AuthMsg DigestResponce = ObjComm.objhelper.ValidateAuthExpectedMsgs(GetDigests, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.qiDigestsResponse, 0, false);
                        if (DigestResponce != null)
                        {
                            int bytepayload = DigestResponce.Payload.Count;
                            // 2 bytes is what the DRX_001 formula gives for a reply with no slots
                            // set: 0 × 32 + 2.
                            if (bytepayload == 2)
                            {
                                testresult_DB.UpdateTestResult(TestResult.R_PASSED);
                                testresult_DB.UpdateTestDesc("DIGESTS response is having 2 Bytes");
                            }
                            else
                            {
                                testresult_DB.UpdateTestResult(TestResult.R_FAILED);
                                testresult_DB.UpdateTestDesc($"DIGESTS response is having {bytepayload} Bytes");
                            }
                            // First and Last throw on an empty QiMsgs list; the catch then logs
                            // the error and skips the byte-count sub-result.
                            ModuleHelperTPR.Map_TestResult_Timing(testresult_DB, DigestResponce.QiMsgs.First().dStartTime, DigestResponce.QiMsgs.Last().dStopTime);
                            testobj.AddTest(testresult_DB);
                        }
                    }
                    // GetDigests is added whenever power transfer was reached, even if the request
                    // lookup returned null.
                    testobj.AddTest(GetDigests);
                }
                else
                {

                    qITest_0.UpdateTestResult(TestResult.R_INSUFFICIENT_DATA);
                    qITest_0.UpdateTestDesc("BSUT could not enter into Power Transfer phase, Verify the setup and rerun.");
                    testobj.AddTest(qITest_0);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "TD_9_3_4_TEST_PTX_APX_DIG_SRM_003-> ValidateTest()" + ex);
            }
            return bRetVal;
        }
        /// <summary>
        /// Scans the phase's messages in order and returns the first one that is of one of the
        /// listed message types (or a TRAINING_DRSS in the EPP category) and also carries a
        /// PEK_FIXED_VALUE element; it returns null if none qualifies.
        /// </summary>
        public QIMsg GetDiegestMessageFromList(QIPhaseControl qIPhase)
        {
            QIMsg qIMsg = null;
            for (int i = 0; i < qIPhase.qIMsgs.Count; i++)
            {
              
                if (qIPhase.qIMsgs[i].msgType == MsgType.MSGTYPE_EPT_0000_0111|| qIPhase.qIMsgs[i].msgType == MsgType.MSGTYPE_EPT_0000_0110
                    || qIPhase.qIMsgs[i].msgType == MsgType.MSGTYPE_EPT_0000_1000|| qIPhase.qIMsgs[i].msgType == MsgType.MSGTYPE_EPT_0000_1001
                    || qIPhase.qIMsgs[i].msgType == MsgType.MSGTYPE_EPT_0000_1110|| qIPhase.qIMsgs[i].msgType == MsgType.MSGTYPE_EPT_0000_1111
                    || qIPhase.qIMsgs[i].msgType == MsgType.MSGTYPE_EPT_0001_0110|| qIPhase.qIMsgs[i].msgType == MsgType.MSGTYPE_EPT_0001_0111
                    || qIPhase.qIMsgs[i].msgType == MsgType.MSGTYPE_EPT_0001_1000|| qIPhase.qIMsgs[i].msgType == MsgType.MSGTYPE_EPT_0001_1001
                    || qIPhase.qIMsgs[i].msgType == MsgType.MSGTYPE_EPT_0001_1110|| qIPhase.qIMsgs[i].msgType == MsgType.MSGTYPE_EPT_0001_1111
                    || qIPhase.qIMsgs[i].msgType == MsgType.MSGTYPE_DIGEST_REQ|| (qIPhase.qIMsgs[i].msgType == MsgType.MSGTYPE_TRAINING_DRSS && qIPhase.qIMsgs[i].msgCategory == MsgCategory.EPP))
                {
                    qIMsg = qIPhase.qIMsgs[i];
                    QIMsgElement qIdecodedElement = ObjComm.objhelper.GetQIdecodedElement(qIPhase.qIMsgs[i].iMsgElements, MsgDecodedEnum.PEK_FIXED_VALUE);
                    if (qIdecodedElement != null)
                    {
                        break;
                    }
                    // A message of a matching type that lacks PEK_FIXED_VALUE is dropped, so the
                    // scan continues and an earlier candidate is never returned by accident.
                    qIMsg = null;
                }
            }
            return qIMsg;
        }
        /// <summary>
        /// Declares a single communication status element with the texts shown while the tester
        /// connects to the device.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement ServiceMsg = new StatusMessageElement(MsgType.COMMUNICATION, false, 1, MsgDecodedEnum.COMM_PKT_0);
            ServiceMsg.strReceivedExpData = "Tester established Communication with BSUT.";
            ServiceMsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(ServiceMsg);
            return new StatusMessage(statusMessageElements, 3);
        }
    }
}
