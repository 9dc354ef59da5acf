/*
 * Runs and grades a PTx authentication check. The tester requests a certificate at octet offset
 * 0x600, and the PTx response must start with one of two expected byte pairs. ExecuteTestcase
 * checks applicability (configuration or operator prompt), starts the service, writes the offset
 * bytes along an MPP or non-MPP path, drives Tx and stores one capture. ValidateTest must run
 * afterwards on the same instance. It finds the first GET_CERTIFICATE in the stream service's
 * authentication messages and confirms that the two offset bytes combine to 0x600. It then pairs
 * the request with its response and checks the leading certificate octets, adding up to two
 * subresults to the parent result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra;
using LordeLix;
using PacketModuleLib;
using QiDataModelTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_9_4_3_PTX_APX_CRT_OFS_001 : iTestCase
    {
        #region  Objects_Variables
        /// <summary>
        /// Tester communication object fetched in the constructor and used for every configure,
        /// wait and lookup.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be set before either method runs; it supplies the session id and receives all
        /// verdicts.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        QiDataResultsModel.TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        /// <summary>
        /// One capture per run is added here; an empty list tells ValidateTest that nothing was
        /// captured.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Contructors
        /// <summary>
        ///  class Constructor
        /// </summary>
        public TD_9_4_3_PTX_APX_CRT_OFS_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Class Methods
        public bool ExecuteTestcase()
        {
            bool result = false;
            // A false configuration value can be overridden for this run only by a Yes from the
            // operator.
            bool ptxsupportsauth = QIHelper.qIConfiguration.pRx_authSupport;
            DialogResult userReply = DialogResult.None;
            if (ptxsupportsauth == false)
            {
                userReply = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                if (userReply == DialogResult.Yes) { ptxsupportsauth = true; }
               
            }
            if (ptxsupportsauth == true)
            {
                // Started before configuration and stopped after both paths, whether or not the
                // case is selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                // When the case is not selected, no capture is stored, and ValidateTest reports
                // BSUT_ERROR unless FAIL is already set.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // MPP mode uses the 2408 coil and the _V2_0 calls; other modes select the 1700
                    // coil, use the older calls and pause with WaitFor(500) before stopping Tx.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        CoilType coil_type = CoilType._2408;
                        ObjComm.startTestCase_MPP(3, coil_type, MPP_TestCase_Phase.PTX_Auth_Phase1, true, true); // Start TestCase
                        // The offset bytes are set before Tx starts. ValidateTest recombines them
                        // as (6 << 8) | 0 = 0x600, which is 1536.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.Certificate_OctetOffset_MSB_Field, (byte)6);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.Certificate_OctetOffset_LSB_Field, (byte)0);

                        ObjComm.Pol_UserInteractions(TestAction.StartTx, CoilType.Flat, true, true); // Start TX
                        ObjComm.Pol_UserInteractions(TestAction.StopTx, coil_type, true, true); // Stop TX
                        // Waits with an empty status message of value 0; the non-MPP path passes
                        // AddStatusMsgs() instead.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coil_type)); // Added for validation purpose.
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType._1700, false);
                        ObjComm.StartTestCase_V_1_3((byte)TestCaseEnum.TD_9_4_3_PTX_APX_CRT_OFS_001, CoilType._1700, SectionID.Authentication_mode, false, true, null, false, -1, true, 0, false, false, 1); // Start TestCase
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.Certificate_OctetOffset_MSB_Field, (byte)6);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.Certificate_OctetOffset_LSB_Field, (byte)0);
                        ObjComm.Pol_UserInteractions(TestAction.StartTx, CoilType.Flat, true, true); // Start TX
                        ObjComm.WaitFor(500); // Delay
                        ObjComm.Pol_UserInteractions(TestAction.StopTx, CoilType._1700, true, true); // Stop TX
                        // Here the wait bound is the ten-minute timing parameter instead of the
                        // fixed 300.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType._1700)); // Added for validation purpose.
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                // ValidateTest keeps this FAIL, because its BSUT_ERROR branch skips results that
                // are already FAIL.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            // Never reassigned, so false is returned; the verdict is carried by TestResultObject.
            return result;
        }

        public bool ValidateTest()
        {
            bool returnval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first stored capture is handed to the overload.
                returnval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.BSUT_ERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return returnval;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool returnval = false;
            // Subresult 1 judges the request's offset and subresult 2 judges the response.
            // Subresult 2 is added only when the offset matches or when the catch block runs.
            QiDataResultsModel.QITestResult TestResultObject = new QiDataResultsModel.QITestResult("Verify GET_CERTIFICATE 1", 1);
            QiDataResultsModel.QITestResult TestResultObject1 = new QiDataResultsModel.QITestResult("Verify Response of GET_CERTIFICATE 1", 2);
            try
            {
                List<AuthMsg> Temp_AuthMsgList = ObjComm.m_StrmSrv.AuthMsgList;
                // Takes the first GET_CERTIFICATE in the stream service's list; later requests are
                // not examined.
                var GET_DIGEST_REQ_1 = Temp_AuthMsgList.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE);
                if (GET_DIGEST_REQ_1 != null)
                {
                    // If either lookup yields null, reading ParamValue throws and the catch block
                    // records BSUT_ERROR on subresult 2.
                    QIMsgElement Octet = GET_DIGEST_REQ_1.msgElements.GetMsgElement(MsgDecodedEnum.Certificate_OctetOffset_MSB_Field);
                    QIMsgElement Octet1 = GET_DIGEST_REQ_1.msgElements.GetMsgElement(MsgDecodedEnum.Certificate_OctetOffset_LSB_Field);
                    // The MSB byte is shifted left by 8 and ORed with the LSB byte. MSB 6 and LSB
                    // 0 give 0x600, while LSB 1 would give 0x601 and fail.
                    int final_offset = (Octet.ParamValue << 8 | Octet1.ParamValue);
                    if (final_offset == (0x600))
                    {
                        TestResultObject.UpdateTestResult(TestResult.PASS);
                        TestResultObject.UpdateTestDesc("GET CERTIFICATE message with offset set to 0x600 was found at " + GET_DIGEST_REQ_1.dStartTime.FormatTime(Units.MILLI));
                        TestResultObject.Map_TestResult_Timing(GET_DIGEST_REQ_1.QiMsgs.First().dStartTime, GET_DIGEST_REQ_1.QiMsgs.Last().dStopTime);
                        // Subresult 1 is added before the response is examined, so it is kept even
                        // if a later step throws.
                        qITest.AddTest(TestResultObject);
                        //verify certificate response
                        var GET_CERT_RESP = ObjComm.objhelper.GetAuthMsgResponse(Temp_AuthMsgList, GET_DIGEST_REQ_1);
                        // A missing response yields a null element, so it takes the same
                        // BSUT_ERROR branch as a response without Certificate_Octets.
                        var AuthenticationMsgType_off = GET_CERT_RESP != null ? ObjComm.objhelper.GetQIdecodedElement(GET_CERT_RESP.msgElements, MsgDecodedEnum.Certificate_Octets) : null;
                        if (AuthenticationMsgType_off != null)
                        {
                            // Reads PayloadBytes[0] and [1]; with fewer than two bytes the response
                            // is reported as a failure.
                            if (AuthenticationMsgType_off.PayloadBytes.Count() >= 2 && ((AuthenticationMsgType_off.PayloadBytes[0] == 0x30 && AuthenticationMsgType_off.PayloadBytes[1] == 0x82) || (AuthenticationMsgType_off.PayloadBytes[0] == 0x31 && AuthenticationMsgType_off.PayloadBytes[1] == 0x82)))
                            {
                                // Passes when the first byte is 0x30 or 0x31 and the second is
                                // 0x82. For example, 0x31 0x82 passes and 0x30 0x81 fails.
                                TestResultObject1.UpdateTestResult(TestResult.PASS);
                                TestResultObject1.UpdateTestDesc("Certificate response contains requested part of product unit certificate");
                            }
                            else
                            {
                                TestResultObject1.UpdateTestResult(TestResult.FAIL);
                                TestResultObject1.UpdateTestDesc("Certificate response does not contains requested part of product unit certificate");
                            }
                            // Timing runs from the response's first Qi message to its last.
                            if (GET_CERT_RESP != null)
                                TestResultObject1.Map_TestResult_Timing(GET_CERT_RESP.QiMsgs.First().dStartTime, GET_CERT_RESP.QiMsgs.Last().dStopTime);
                        }
                        else
                        {
                            // A missing response is reported as BSUT_ERROR rather than FAIL.
                            TestResultObject1.UpdateTestResult(TestResult.BSUT_ERROR);
                            TestResultObject1.UpdateTestDesc("PRODUCT UNIT CERTIFICATE message was not found, verify setup and rerun");
                        }
                        qITest.AddTest(TestResultObject1);
                    }
                    else
                    {
                        // A request carrying any other offset is reported as BSUT_ERROR on
                        // subresult 1, and subresult 2 is never added.
                        TestResultObject.UpdateTestResult(TestResult.BSUT_ERROR);
                        TestResultObject.UpdateTestDesc("Offset not set to 0x600 in GET CERTIFICATE message, verify setup and rerun");
                        qITest.AddTest(TestResultObject);
                    }
                }
                else
                {
                    TestResultObject.UpdateTestResult(TestResult.BSUT_ERROR);
                    TestResultObject.UpdateTestDesc("GET CERTIFICATE was not found , verify setup and rerun");
                    qITest.AddTest(TestResultObject);
                }


            }
            catch (Exception ex)
            {
                // If the exception is thrown after subresult 2 was already added, this adds it
                // again with BSUT_ERROR; an earlier exception adds it for the first time.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
                TestResultObject1.UpdateTestResult(TestResult.BSUT_ERROR);
                TestResultObject1.UpdateTestDesc("Could not validate GET CERTIFICATE messages, verify setup and rerun");
                qITest.AddTest(TestResultObject1);
            }
            // Still false on every path; the subresults hold the outcome.
            return returnval;
        }

        /// <summary>
        /// Builds an element-free status message with value 1 for the non-MPP wait.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusElement = new List<StatusMessageElement>();

            return new StatusMessage(statusElement, 1);
        }
        #endregion
    }
}
