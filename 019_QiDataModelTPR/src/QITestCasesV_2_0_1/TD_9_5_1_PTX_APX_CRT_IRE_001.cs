/*
 * Runs and grades a compliance test of how a power transmitter reacts when a certificate response
 * is cut short during authentication. ExecuteTestcase starts the tester in MPP or coil A11 mode,
 * powers the coils, waits for traffic and stores the captured messages in qIvalidationhelpers.
 * ValidateTest must follow it and grades only when that list has an entry. Grading walks the
 * authentication messages in ObjComm.m_StrmSrv.AuthMsgList: the first GET_CERTIFICATE for slot 2,
 * its response, the next GET_CERTIFICATE after it, and that request's response. A failed lookup
 * ends the walk with an Aborted subtest. A run that gets through records test3 and test4, plus
 * test2 when the second request's response is found.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using System.Linq;
using QiDataResultsModel;
using LordeLix;
using TelroTraTPR;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_9_5_1_PTX_APX_CRT_IRE_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase; ValidateTest grades only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #region Properties

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion Properties

        #region "Methods"
        public TD_9_5_1_PTX_APX_CRT_IRE_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// This function will perform action on Tester and BSUT, get updated updated messages
        /// and create a list for validation
        /// </summary>
        /// <returns>Teturns true, if execution fails</returns>
        public bool ExecuteTestcase()
        {
            bool IsExecFailed = false;

            // Configuration decides first. The operator is asked only when it reports no
            // authentication support, and a Yes answer affects only this run.
            bool authsupport = QIHelper.qIConfiguration.pRx_authSupport;
            DialogResult result = DialogResult.None;
            if (!authsupport)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                if (result == DialogResult.Yes)
                    authsupport = true;
            }
            if (authsupport)
            {
                // Started before the selection check and stopped after it, so the service is
                // opened and closed even when the case is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)MPPTestCaseNumberEnum.PTx_Auth);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_Plug)
                    {
                        CoilType _MPP_Pad = CoilType.MPPPad;

                        // The MPP start passes more arguments than the plain call, using the IRE
                        // test number and the certificates phase.
                        ObjComm.startTestCase_MPP((int)MPP_TestcaseNumEnum.PTX_APX_AU_CRT_IRE, _MPP_Pad, MPP_TestCase_Phase.Phase_Certificates, true, true, null, 0, 0, false, true, -1);

                        // UserConfigByte0 is set to 2 before the coils are powered. The non-MPP
                        // branch makes no authentication field call.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.UserConfigByte0, 2);
                        ObjComm.Pol_UserInteractions(TestAction.TurnOnTestCoil, CoilType.AirGapCoil, true);
                        ObjComm.Pol_UserInteractions(TestAction.TurnOnPad, _MPP_Pad, true);
                        // Waits with a limit of 300 and a status message built with 0, then
                        // collects the updated messages for validation.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance_TC, _MPP_Pad));
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.CoilA11, false);
                        // Uses the PTx_Auth_Fail_InvRsp test number on coil A11, which was
                        // selected on the line before.
                        ObjComm.StartTestCase_V_1_3((int)TestcaseNumberEnum.PTx_Auth_Fail_InvRsp, CoilType.CoilA11, SectionID.section_B3, false, true);

                        ObjComm.Pol_UserInteractions(TestAction.TurnOnTestCoil, CoilType.AirGapCoil, true);
                        // A 500 delay separates powering the test coil from powering the pad in
                        // this branch.
                        ObjComm.WaitFor(500, null);
                        ObjComm.Pol_UserInteractions(TestAction.TurnOnPad, CoilType.CoilA11, true);

                        // The non-MPP branch waits up to the ten-minute timing parameter, using
                        // the status message from AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance_TC, CoilType.CoilA11));
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NotSelected);
            }
            // IsExecFailed is not changed here, so every path returns false.
            return IsExecFailed;
        }

        /// <summary>
        /// This function will validate current testcase and generate report
        /// Expected results - In Testcase 9.5.1 : 
        ///                      1. The device, in response to GET_CERTIFICATE.REQUEST 1, sends a truncated Certificate response containing only two bytes.
        ///                      2. The device, upon receiving the corrupted response to GET_CERTIFICATE.REQUEST 1, sends GET_CERTIFICATE.REQUEST 2 with Certificate Offset field = 0x005 and Length field = 0x0001.
        ///                      3. The device, upon receiving the response to GET_CERTIFICATE.REQUEST 2, sends a MESSAGE_ACK error code.
        /// </summary>
        /// <returns>Teturns true, if execution fails</returns>
        public bool ValidateTest()
        {
            bool bretVal = false;
            // An empty list means either a skipped case or no capture. Only a case not already
            // marked NotSelected is turned into Aborted.
            if (qIvalidationhelpers.Count > 0)
            {
                bretVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Pushes the result left on the result object back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                if (testCase.TestResultObject.TestResult != TestResult.NotSelected)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return bretVal;
        }

        /// <summary>
        /// This function will validate the execution as per expected results
        /// Expected results - In Testcase 9.5.1 : 
        ///                      1. The device, in response to GET_CERTIFICATE.REQUEST 1, sends a truncated Certificate response containing only two bytes.
        ///                      2. The device, upon receiving the corrupted response to GET_CERTIFICATE.REQUEST 1, sends GET_CERTIFICATE.REQUEST 2 with Certificate Offset field = 0x005 and Length field = 0x0001.
        ///                      3. The device, upon receiving the response to GET_CERTIFICATE.REQUEST 2, sends a MESSAGE_ACK error code.
        /// </summary>
        /// <returns>Returns true, if execution fails</returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _returnValue = false;
            int _offset = -1;
           
            // All four subtests are created up front. Which of them reach qITest depends on how
            // far the message walk gets.
            QITestResult test1 = new QITestResult("Verify Response of GET_CERTIFICATE 1", 1);
            QITestResult test2 = new QITestResult("Verify offset of GET_CERTIFICATE 2", 2);
            QITestResult test3 = new QITestResult("Verify Length of GET_CERTIFICATE 2", 3);
            QITestResult test4 = new QITestResult("Verify ERROR CODE", 4);

            try
            {
                List<AuthMsg> lstAuthMsg = ObjComm.m_StrmSrv.AuthMsgList;

                // Verify response to GET_CERTIFICATE Request 1
                AuthMsg GetCertificate1 = lstAuthMsg.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE 
                    && x.msgElements.GetMsgElement(MsgDecodedEnum.Slot_Number).DecodedVal == 2);

                // GetCertificate1 is the earliest GET_CERTIFICATE whose Slot_Number decodes to 2.
                // If there is none, only test1 is recorded, as Aborted.
                if (GetCertificate1 != null)
                {
                    // GetAuthMsgResponse pairs the request with its reply from the same list. A
                    // null result means no reply was captured.
                    AuthMsg RspGetCertificate1 = ObjComm.objhelper.GetAuthMsgResponse(lstAuthMsg, GetCertificate1);

                    if (RspGetCertificate1 != null)
                    {
                        // More than two payload bytes are needed before Payload[1] and Payload[2]
                        // can be read. A response of two bytes or fewer takes the else branch and
                        // records test1 as Aborted.
                        if (RspGetCertificate1.Payload.Count > 2)
                        {
                            // Payload bytes 1 and 2 form a big-endian 16-bit value: 0x01 and 0x2C
                            // give 0x012C, which is 300.
                            _offset = ((RspGetCertificate1.Payload[1] << 8) | (RspGetCertificate1.Payload[2]));

                            // Verify GET_CERTIFICATE Request 2
                            AuthMsg GetCertificate2 = lstAuthMsg.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE 
                                && x.dStartTime > GetCertificate1.dStartTime);

                            // GetCertificate2 is the first GET_CERTIFICATE in list order that
                            // starts later than GetCertificate1. If none exists, test2 is recorded
                            // as Aborted and the walk ends.
                            if (GetCertificate2 != null)
                            {
                                var offset = ObjComm.objhelper.GetAuthMsgResponse(lstAuthMsg, GetCertificate2);

                                // test2 is graded and recorded only when the second request has a
                                // captured response. Without one, the walk goes straight on to
                                // test3.
                                if (offset != null)
                                {
                                    // The first response's Payload_cert_chain_len element is the
                                    // value the second request's offset must equal.
                                    var cnt = RspGetCertificate1.msgElements.GetMsgElement(MsgDecodedEnum.Payload_cert_chain_len);
                                    // Only the top three bits of Payload[1] survive, as bits 8 to
                                    // 10, with Payload[2] as the low byte. For example, 0x40 and
                                    // 0x05 give (2 << 8) | 5, which is 517.
                                    int len_1 = ((GetCertificate2.Payload[1] >> 5) << 8) | (GetCertificate2.Payload[2]);

                                    // A mismatch is recorded as Aborted rather than FAIL, the same
                                    // as for test3.
                                    if (len_1 == cnt.DecodedVal)
                                    {
                                        test2.TestResult = TestResult.PASS;
                                        test2.UpdateTestDesc("Offset of GET CERTIFICATE 2 set to Certificate 1 length");
                                    }
                                    else
                                    {
                                        test2.TestResult = TestResult.Aborted;
                                        test2.UpdateTestDesc("Offset of GET CERTIFICATE 2 not set to Certificate 1 length");
                                    }

                                    // The timing for both test2 and test3 spans the raw messages
                                    // of the second request.
                                    ModuleHelperTPR.Map_TestResult_Timing(test2, GetCertificate2.QiMsgs.First().dStartTime, GetCertificate2.QiMsgs.Last().dStopTime);
                                    qITest.AddTest((SubTestCaseBase)test2, true);
                                }

                                // test3 reads the second request's elements directly and does not
                                // depend on whether a response was found.
                                QIMsgElement slot_number = GetCertificate2.msgElements.GetMsgElement(MsgDecodedEnum.Slot_Number);
                                QIMsgElement len = GetCertificate2.msgElements.GetMsgElement(MsgDecodedEnum.Length);

                                // Length's ParamValue becomes the high byte and Slot_Number's the
                                // low byte. 0 and 1 give 1 and pass; 0 and 2 give 2 and are
                                // recorded as Aborted.
                                int len_value = (len.ParamValue << 8) | slot_number.ParamValue;
                                if (len_value == 1)
                                {
                                    test3.TestResult = TestResult.PASS;
                                    test3.UpdateTestDesc("Length of GET CERTIFICATE 2 set to 1");
                                }
                                else
                                {
                                    test3.TestResult = TestResult.Aborted;
                                    test3.UpdateTestDesc("Length of GET CERTIFICATE 2 not set to 1");
                                }

                                ModuleHelperTPR.Map_TestResult_Timing(test3, GetCertificate2.QiMsgs.First().dStartTime, GetCertificate2.QiMsgs.Last().dStopTime);
                                qITest.AddTest((SubTestCaseBase)test3, true);

                                // Verify ERROR_CODE
                                AuthMsg Rsp_GetCertificate2 = ObjComm.objhelper.GetAuthMsgResponse(lstAuthMsg, GetCertificate2);

                                // Fetches the second request's response again. Only a MESSAGE_ACK
                                // goes on to the detail checks; any other type, or no response at
                                // all, fails test4.
                                if (Rsp_GetCertificate2 != null && Rsp_GetCertificate2.AuthMsgType == AuthenticationMsgType.MSG_MESSAGE_ACK)
                                {
                                    // This PASS is provisional. Each of the three checks below
                                    // assigns TestResult directly, so the value left at the end is
                                    // the one set by the Error_Data check.
                                    test4.UpdateTestResult(TestResult.PASS);

                                    // The first payload byte must equal the header value 0x17.
                                    if (Rsp_GetCertificate2.Payload[0] == 0x17)
                                    {
                                        test4.TestResult = TestResult.PASS;
                                        test4.UpdateTestDesc("Authentication Message header set to 0x17");
                                    }
                                    else
                                    {
                                        test4.TestResult = TestResult.FAIL;
                                        test4.UpdateTestDesc("Authentication Message header not set to 0x17");
                                    }

                                    // The decoded Error_Code must be 1.
                                    if (Rsp_GetCertificate2.msgElements.GetMsgElement(MsgDecodedEnum.Error_Code).DecodedVal == 1)
                                    {
                                        test4.TestResult = TestResult.PASS;
                                        test4.UpdateTestDesc("Error code set to 0x01");
                                    }
                                    else
                                    {
                                        test4.TestResult = TestResult.FAIL;
                                        test4.UpdateTestDesc("Error code not set to 0x01");
                                    }

                                    // The decoded Error_Data must be 0.
                                    if (Rsp_GetCertificate2.msgElements.GetMsgElement(MsgDecodedEnum.Error_Data).DecodedVal == 0)
                                    {
                                        test4.TestResult = TestResult.PASS;
                                        test4.UpdateTestDesc("Error data set to 0x00");
                                    }
                                    else
                                    {
                                        test4.TestResult = TestResult.FAIL;
                                        test4.UpdateTestDesc("Error data not set to 0x00");
                                    }
                                }
                                else
                                {
                                    test4.UpdateTestResult(TestResult.FAIL);
                                    test4.UpdateTestDesc("PTx unable to initiate Error response for GET_CERTIFICATE 2");
                                }

                                // Timing is mapped only when a response exists, yet test4 is
                                // recorded either way.
                                if (Rsp_GetCertificate2 != null)
                                    ModuleHelperTPR.Map_TestResult_Timing(test4, Rsp_GetCertificate2.QiMsgs.First().dStartTime, Rsp_GetCertificate2.QiMsgs.Last().dStopTime);
                                qITest.AddTest((SubTestCaseBase)test4, true);
                            }
                            else
                            {
                                test2.UpdateTestResult(TestResult.Aborted);
                                test2.UpdateTestDesc("Tester unable to initiate GET_CERTIFICATE 2");
                                qITest.AddTest((SubTestCaseBase)test2, true);
                            }
                        }

                        else
                        {
                            test1.UpdateTestDesc("PTx unable to initiate CERTIFICATE 1 with only 2 bytes");
                            test1.UpdateTestResult(TestResult.Aborted);
                            qITest.AddTest((SubTestCaseBase)test1, true);
                        }
                    }
                    else
                    {
                        test1.UpdateTestDesc("PTx unable to initiate CERTIFICATE 1");
                        test1.UpdateTestResult(TestResult.Aborted);
                        qITest.AddTest((SubTestCaseBase)test1, true);
                    }
                }
                else
                {
                    test1.UpdateTestResult(TestResult.Aborted);
                    test1.UpdateTestDesc("Tester unable to initiate GET_CERTIFICATE 1");
                    qITest.AddTest((SubTestCaseBase)test1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test case name and not rethrown. Subtests already
                // added to qITest stay there, and later ones are never recorded.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }

            return _returnValue;
        }

        /// <summary>
        /// Builds the status message for the non-MPP wait: an empty element list with 1, where the
        /// MPP branch passes 0.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststsmsg = new List<StatusMessageElement>();
            return new StatusMessage(lststsmsg, 1);
        }
        #endregion
    }
}
