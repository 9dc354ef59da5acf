/*
 * Runs and grades a PTx authentication check. The tester sends GET_CERTIFICATE with an offset the
 * PTx is expected to reject, and the PTx must answer with ERROR. ExecuteTestcase checks
 * applicability (configuration or operator prompt), starts the service and writes the offset bytes
 * 7 and 192. The non-MPP path also writes a certificate length of 64. It then drives Tx and stores
 * one capture. ValidateTest must run afterwards on the same instance. It requires a
 * GET_CERTIFICATE, then a later ERROR message, then a paired response that is ERROR with response
 * code 1 and offending message type 0, and records one subresult.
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
    public class TD_9_5_2_PTX_APX_CRT_IRE_003 : iTestCase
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
        /// One capture per run is added here; an empty list makes ValidateTest report BSUT_ERROR.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Contructors
        /// <summary>
        ///  class Constructor
        /// </summary>
        public TD_9_5_2_PTX_APX_CRT_IRE_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Class Methods
        public bool ExecuteTestcase()
        {
            bool result = false;
            // A Yes from the operator overrides a false configuration value for this run only.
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
                // An unselected case stores no capture, and ValidateTest then reports BSUT_ERROR
                // unless FAIL is already set.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // MPP mode uses the 2408 coil and the _V2_0 calls; other modes select the 1700
                    // coil, use the older calls and pause with WaitFor(500) before stopping Tx.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        CoilType coil_type = CoilType._2408;
                        ObjComm.startTestCase_MPP(5, coil_type, MPP_TestCase_Phase.PTX_Auth_Phase1, true, true); // Start TestCase
                        ObjComm.Pol_UserInteractions(TestAction.StartTx, CoilType.Flat, true, true); // Start TX

                        // In this path the offset bytes are written after Tx has started, while
                        // the non-MPP path writes them before StartTx. Read high byte first, 7 and
                        // 192 give (7 << 8) | 192 = 0x7C0, which is 1984.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.Certificate_OctetOffset_MSB_Field, (byte)7);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.Certificate_OctetOffset_LSB_Field, (byte)192);
                        ObjComm.Pol_UserInteractions(TestAction.StopTx, coil_type, true, true); // Stop TX
                        // Waits with an empty status message of value 0; the non-MPP path passes
                        // AddStatusMsgs() instead.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coil_type)); // Added for validation purpose.
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType._1700, false);
                        ObjComm.StartTestCase_V_1_3((byte)TestCaseEnum.TD_9_5_2_PTX_APX_CRT_IRE_003, CoilType._1700, SectionID.Authentication_mode, false, true, null, false, -1, true, 0, false, false, -1); // Start TestCase
                        // The length field of 64 is written only in the non-MPP path; the MPP path
                        // sets just the two offset bytes.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.Certificate_Length_Field, (byte)64);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.Certificate_OctetOffset_MSB_Field, (byte)7);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.Certificate_OctetOffset_LSB_Field, (byte)192);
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
            // Never reassigned, so false is returned; TestResultObject holds the verdict.
            return result;
        }

        public bool ValidateTest()
        {
            bool returnval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first stored capture is passed to the overload.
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
            // The only subresult, index 1; it is attached to the parent only when no exception
            // occurs.
            QiDataResultsModel.QITestResult TestResultObject = new QiDataResultsModel.QITestResult("Verify Response of GET_CERTIFICATE", 1);
            try
            {
                List<AuthMsg> Temp_AuthMsgList = ObjComm.m_StrmSrv.AuthMsgList;
                // Takes the first GET_CERTIFICATE in the stream service's list; later requests are
                // not checked.
                AuthMsg GetCertificate = Temp_AuthMsgList.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE);
                if (GetCertificate != null)
                {
                    // Timing is mapped up to three times as more messages are found: first the
                    // request, then the first later ERROR, then the paired response.
                    ModuleHelperTPR.Map_TestResult_Timing(TestResultObject, GetCertificate.QiMsgs.First().dStartTime, GetCertificate.QiMsgs.Last().dStopTime);
                    // Only an ERROR starting strictly after the request counts; an earlier ERROR
                    // is ignored.
                    var CR = Temp_AuthMsgList.Find(x => x.AuthMsgType == AuthenticationMsgType.ERROR && x.dStartTime> GetCertificate.dStartTime);
                    if (CR != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Timing(TestResultObject, CR.QiMsgs.First().dStartTime, CR.QiMsgs.Last().dStopTime);
                        // The later ERROR only gates this step; the verdict comes from the paired
                        // response, which must itself be of type ERROR.
                        var Response = ObjComm.objhelper.GetAuthMsgResponse(Temp_AuthMsgList, GetCertificate);
                        if (Response != null && Response.AuthMsgType == AuthenticationMsgType.ERROR)
                        {
                            // Both decoded values must match. Code 1 with type 0 passes, while
                            // code 1 with type 2 fails. If either element lookup yields null, the
                            // access throws, and the exception is logged with no subresult added.
                            if ((Response.msgElements.GetMsgElement(MsgDecodedEnum.Response_Code_ErrorResponse).DecodedVal == 1 && Response.msgElements.GetMsgElement(MsgDecodedEnum.Offending_Message_Type_ErrorResponse).DecodedVal == 0))
                            {
                                TestResultObject.UpdateTestDesc("PTx responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                                TestResultObject.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                TestResultObject.UpdateTestDesc("PTx failed to respond with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                                TestResultObject.UpdateTestResult(TestResult.FAIL);
                            }
                            ModuleHelperTPR.Map_TestResult_Timing(TestResultObject, Response.QiMsgs.First().dStartTime, Response.QiMsgs.Last().dStopTime);
                        }
                        else
                        {
                            // A paired response that is missing or is not ERROR is a FAIL, because
                            // the request was sent.
                            TestResultObject.UpdateTestDesc("PTx didnot responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                            TestResultObject.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        TestResultObject.UpdateTestDesc("PTx didnot responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                        TestResultObject.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    // A missing request is a tester-side problem, so it is reported as BSUT_ERROR
                    // rather than FAIL.
                    TestResultObject.UpdateTestResult(TestResult.BSUT_ERROR);
                    TestResultObject.UpdateTestDesc("Tester unable to initiate GET_CERTIFICATE");
                }
                // Skipped if any step above throws, leaving only the debug log entry.
                qITest.AddTest(TestResultObject);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex); }
            // Still false on every path; the subresult carries the outcome.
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
