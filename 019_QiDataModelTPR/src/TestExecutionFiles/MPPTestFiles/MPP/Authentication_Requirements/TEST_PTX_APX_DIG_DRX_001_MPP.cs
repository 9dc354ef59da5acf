/*
 * Runs and checks a wireless-power authentication test in which the tester sends GET_DIGESTS with
 * all four low slot-mask bits set and checks the DIGESTS reply. ExecuteTestcase decides
 * applicability from the ESDF flag or a Yes/No prompt, captures one message set into
 * qIvalidationhelpers, and always closes the service it opened. ValidateTest then decides whether
 * to waive the test, report insufficient data, or call ValidateSubTest on the first capture.
 * ValidateSubTest requires power transfer to have been reached, checks the request's slot mask,
 * and compares the DIGESTS byte count with the number of slots the reply reports.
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
    /// <summary>
    /// The three phases share state through ObjComm, testCase and qIvalidationhelpers:
    /// ExecuteTestcase fills qIvalidationhelpers, and ValidateTest and ValidateSubTest read it
    /// together with the authentication messages that ObjComm.m_StrmSrv has gathered.
    /// </summary>
    class TEST_PTX_APX_DIG_DRX_001_MPP : TCExecutionAbstract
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

            // The device is only asked about authentication support when the configuration flag is
            // false, so a true flag skips the prompt entirely.
            bool AuthenticationSt = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.getDeviceAuthenticationEnabled);
            DialogResult result = DialogResult.None;
            if (!AuthenticationSt)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                if (result == DialogResult.Yes)
                    AuthenticationSt = true;
            }
            // Answering No leads to the else branch, which marks the test not applicable;
            // ValidateTest later leaves that result alone because no capture was added.
            if (AuthenticationSt == true)
            {
                // Start_Service is paired with Stop_Service below, which runs whether or not the
                // test case is selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                // For an unselected test nothing is captured, so qIvalidationhelpers stays empty
                // and ValidateTest reports insufficient data.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coilType = CoilType.NOTLOADED_COIL;
                    ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.MPP_DIGEST_RESPONSE_AND_COMMUNICATION_HOST_INITIATED, true);
                    // Caching is switched on before the slot mask is set and the coil is handled,
                    // and off again only after Getupdatedmsgs has been read, so the whole exchange
                    // falls inside the cached span.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                    // 0b1111 is 15, with the four low bits set; ValidateSubTest expects exactly 15
                    // in the Slot_Mask field of the recorded GET_DIGESTS.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(0b1111);
                    ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.TxNotFound);
                    ObjComm.Pol_UserInteractions(TestAction.Adjust, coilType);
                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount);
                    // Only one capture is added per run, and ValidateTest reads it at index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.comp3_4_2_1, coilType));
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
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

                    // A result still at R_NOT_EXEC is turned into R_WAIVED, and the captured
                    // messages are not validated.
                    if (qITest.TestResult == TestResult.R_NOT_EXEC)
                        qITest.TestResult = TestResult.R_WAIVED;
                    else
                        ValidateSubTest(qITest, qIvalidationhelpers[0]);
                }
                else
                {
                    // An empty capture list keeps an earlier R_NOT_APPL; any other state becomes
                    // insufficient data.
                    if (testCase.TestResultObject.TestResult != TestResult.R_NOT_APPL)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.R_INSUFFICIENT_DATA);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "TD_9_3_6_TEST_PTX_APX_DIG_DRX_001-> ValidateTest()" + ex);
            }
            return bRetVal;
        }
        /// <summary>
        /// Builds up to three sub-results and adds them to testobj; which of them are added, and in
        /// what order, depends on how far the captured exchange got.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            ElteNor.AuthenticationHelper authenticationHelper = new ElteNor.AuthenticationHelper();
            QITestResult qITest_0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", 1);
            QITestResult GetDigests = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate GET_DIGESTS and DIGESTS", 2);
            QITestResult testresult_DB = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Slot Returned Mask and Digest Byte Count", 3);
            try
            {
                Phase_Type powerTransterPhase = Phase_Type.CONTRACT_POWER;
                bool slotMaskMismatch = false;
                // A null phase means power transfer was never reached, and then only the
                // power-transfer sub-result is reported.
                QIPhaseControl qIphaseControls2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, powerTransterPhase, 0);
                if (qIphaseControls2 != null)
                {
                    // The first lookup records into GetDigests; the second repeats it with the
                    // scratch result temp only to get the request message back, leaving GetDigests
                    // untouched.
                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(GetDigests, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.qiDigestRequest) != null)
                    {
                        QITestResult temp = new QITestResult("", 2);
                        AuthMsg authDigestreq = ObjComm.objhelper.ValidateAuthExpectedMsgs(temp, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.qiDigestRequest);
                        if (authDigestreq != null)
                        {
                            //Verify ,every bit in slotMask val is one
                            QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(authDigestreq.msgElements, MsgDecodedEnum.Slot_Mask);
                            // A missing or different mask marks GetDigests insufficient, replacing
                            // the PASS of the request check, and adds it here; the DIGESTS check
                            // below then does not change it and GetDigests is not added again.
                            if (qIMsgElement ==null || qIMsgElement.ParamValue != 15)
                            {
                                slotMaskMismatch = true;
                                GetDigests.TestResult = TestResult.R_INSUFFICIENT_DATA;
                                GetDigests.UpdateTestDesc("Slot Mask in GET_DIGESTS is not set to 0xF");
                                testobj.AddTest(GetDigests);
                            }

                        }

                        //Sr3-07: Response should be Digest Response
                        AuthMsg DigestResponce = ObjComm.objhelper.ValidateAuthExpectedMsgs(slotMaskMismatch ? temp : GetDigests, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.qiDigestsResponse, 0, false);
                        if (DigestResponce != null)
                        {
                            // The total payload length of the DIGESTS reply is what the slot count
                            // is compared against below.
                            int bytepayload = DigestResponce.Payload.Count;
                            QIMsgElement Slotreturned = ObjComm.objhelper.GetQIdecodedElement(DigestResponce.msgElements, MsgDecodedEnum.SLOT_RETURNED_MASK);
                            int noofslotpresent = 0;
                            if (Slotreturned!=null)
                            {
                                noofslotpresent = Slotreturned.ParamValue;
                                // A zero mask fails the byte-count sub-result, and the byte
                                // comparison below is skipped because ParamValue is not above
                                // zero.
                                if (noofslotpresent == 0)
                                {
                                    testresult_DB.UpdateTestResult(TestResult.R_FAILED);
                                    testresult_DB.UpdateTestDesc($"Slot Returned Mask in DIGESTS is not set to ONE");
                                }
                                else
                                {
                                    // The mask is turned into its set-bit count, e.g. ParamValue 5
                                    // gives "101" and therefore 2 slots.
                                    string binaryValue = Convert.ToString(noofslotpresent, 2);
                                    if (binaryValue != "")
                                        noofslotpresent = binaryValue.ToCharArray().Count(x => x == '1');
                                }
                            }
                            else
                            {
                                testresult_DB.UpdateTestResult(TestResult.R_FAILED);
                                testresult_DB.UpdateTestDesc($"Slot Returned Mask is not found in DIGESTS response");
                            }
                            
                            if (Slotreturned !=null && Slotreturned.ParamValue > 0)
                            {
                                // Each reported slot is expected to add 32 bytes to a 2-byte base:
                                // 2 slots give 66 and all four (0xF) give 130. The same variable
                                // now holds the expected byte count, which is the value the
                                // descriptions print.
                                noofslotpresent = noofslotpresent * 32 + 2;
                                if (noofslotpresent == bytepayload)
                                {
                                    testresult_DB.UpdateTestResult(TestResult.R_PASSED);
                                    testresult_DB.UpdateTestDesc($"Number of bytes in DIGESTS response [{bytepayload}] is matching with Slot Returned Mask [{noofslotpresent}]");
                                }
                                else
                                {
                                    testresult_DB.UpdateTestResult(TestResult.R_FAILED);
                                    testresult_DB.UpdateTestDesc($"Number of bytes in DIGESTS response [{bytepayload}] is not matching with Slot Returned Mask [{noofslotpresent}]");
                                }
                            }
                            // The timing spans the first to the last message of the reply; an
                            // empty QiMsgs list makes First throw, and the catch below then skips
                            // adding testresult_DB.
                            ModuleHelperTPR.Map_TestResult_Timing(testresult_DB, DigestResponce.QiMsgs.First().dStartTime, DigestResponce.QiMsgs.Last().dStopTime);
                            testobj.AddTest(testresult_DB);
                        }
                    }
                    // Runs for every capture that reached power transfer, even when no GET_DIGESTS
                    // or DIGESTS was found.
                    ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);
                    // Adds GetDigests exactly once overall, because the mismatch branch above has
                    // already added it when the mask was wrong.
                    if (!slotMaskMismatch)
                        testobj.AddTest(GetDigests);
                }
                else
                {

                    qITest_0.UpdateTestResult(TestResult.R_INSUFFICIENT_DATA);
                    qITest_0.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.");
                    testobj.AddTest(qITest_0);
                }
            }
            catch (Exception ex)
            {
                // Sub-results added before an exception stay in testobj; the remaining ones are
                // dropped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "TD_9_3_6_TEST_PTX_APX_DIG_DRX_001-> ValidateTest()" + ex);
            }
            return bRetVal;
        }
        /// <summary>
        /// Declares one communication status element, whose two texts cover the cases where the
        /// tester has and has not yet reached the device.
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
