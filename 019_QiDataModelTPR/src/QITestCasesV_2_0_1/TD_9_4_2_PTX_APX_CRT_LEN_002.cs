/*
 * Runs and grades a PTx authentication check. The tester requests a certificate with a length
 * field of 0x10, and the returned certificate chain segment must hold between 1 and 16 bytes.
 * ExecuteTestcase decides whether the case applies, from configuration or an operator Yes/No
 * prompt. It then starts the tester service, sets the request fields along one of two
 * mode-dependent paths, switches Tx on and off, waits for messages and stores one capture in
 * qIvalidationhelpers. ValidateTest must run afterwards on the same instance. An empty capture
 * list becomes BSUT_ERROR; otherwise it checks the stream service's authentication messages and
 * adds one subresult.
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
    public class TD_9_4_2_PTX_APX_CRT_LEN_002 : iTestCase
    {
        #region  Objects_Variables
        /// <summary>
        /// Tester communication object fetched in the constructor; every start, configure, wait and
        /// message lookup in both methods goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned before either method runs: TestId names the service session and
        /// TestResultObject receives every verdict and description.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        QiDataResultsModel.TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        /// <summary>
        /// Filled by ExecuteTestcase with one capture per run; ValidateTest treats an empty list as
        /// a failed capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Contructors
        /// <summary>
        ///  class Constructor
        /// </summary>
        public TD_9_4_2_PTX_APX_CRT_LEN_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Class Methods
        public bool ExecuteTestcase()
        {
            bool result = false;
            // A false configuration value is not final: a Yes from the operator sets only this
            // local flag for the current run.
            bool ptxsupportsauth = QIHelper.qIConfiguration.pRx_authSupport;
            DialogResult userReply = DialogResult.None;
            if (ptxsupportsauth == false)
            {
                userReply = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                if (userReply == DialogResult.Yes) { ptxsupportsauth = true; }
               
            }
            if (ptxsupportsauth == true)
            {
                // The service is started before any tester configuration and stopped after both
                // mode paths, whether or not the case is selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                // For an unselected case no traffic is generated and the capture list stays empty,
                // so ValidateTest reports BSUT_ERROR unless the result is already FAIL.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // MPP mode uses the 2408 coil and the _V2_0 field calls; any other mode first
                    // selects the 1700 coil, uses the older calls and pauses with WaitFor(500)
                    // between starting and stopping Tx.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        CoilType coil_type = CoilType._2408;
                        ObjComm.startTestCase_MPP(3, coil_type, MPP_TestCase_Phase.PTX_Auth_Phase1, true, true); // Start TestCase
                        // Fields are set after the case starts and before Tx starts. Device
                        // selector 0 and a length field of 0x10 (16) are used, and 16 is the upper
                        // bound ValidateTest accepts.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.Get_Certificate_Product_Unit_Device_Sel, (byte)0);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.Certificate_Length_Field, (byte)0x10);
                        ObjComm.Pol_UserInteractions(TestAction.StartTx, CoilType.Flat, true, true); // Start TX
                        ObjComm.Pol_UserInteractions(TestAction.StopTx, coil_type, true, true); // Stop TX
                        // This path passes an empty status message with value 0, while the other
                        // path passes AddStatusMsgs(), whose value is 1.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coil_type)); // Added for validation purpose.
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType._1700, false);
                        ObjComm.StartTestCase_V_1_3((byte)TestCaseEnum.TD_9_4_2_PTX_APX_CRT_LEN_002, CoilType._1700, SectionID.Authentication_mode, false, true, null, false, -1, true, 0, false, false, 2); // Start TestCase
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.Get_Certificate_Product_Unit_Device_Sel, (byte)0);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.Certificate_Length_Field, (byte)0x10);

                        ObjComm.Pol_UserInteractions(TestAction.StartTx, CoilType.Flat, true, true); // Start TX
                        ObjComm.WaitFor(500); // Delay
                        ObjComm.Pol_UserInteractions(TestAction.StopTx, CoilType._1700, true, true); // Stop TX
                        // In this path the wait bound comes from the ten-minute timing parameter
                        // rather than the fixed 300 used in MPP mode.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType._1700)); // Added for validation purpose.
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                // The FAIL written here survives ValidateTest, whose BSUT_ERROR branch only runs
                // when the result is not already FAIL.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            // result is never reassigned, so the method returns false; outcomes are reported
            // through TestResultObject.
            return result;
        }

        public bool ValidateTest()
        {
            bool returnval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is passed; ExecuteTestcase adds at most one per run.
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
            // Subresult index 1; it is attached to the parent result only when no exception
            // occurs.
            QiDataResultsModel.QITestResult TestResultObject = new QiDataResultsModel.QITestResult("Verify the Length of Certificate Chain Segment", 1);
            try
            {
                // The checks read the authentication messages held by the stream service; Find
                // returns the first SEND_CERTIFICATE, and any later ones are ignored.
                List<AuthMsg> Temp_AuthMsgList = ObjComm.m_StrmSrv.AuthMsgList;
                var SEND_CERTIFICATE = Temp_AuthMsgList.Find(x => x.AuthMsgType == AuthenticationMsgType.SEND_CERTIFICATE);
                if (SEND_CERTIFICATE != null)
                {
                    QIMsgElement Certificate_Chain_Segment = ObjComm.objhelper.GetQIdecodedElement(SEND_CERTIFICATE.msgElements, MsgDecodedEnum.Certificate_Chain_Segment);

                    // A missing element and an out-of-range length both fail. For example, 16
                    // bytes passes, while 0 or 17 bytes fails.
                    if (Certificate_Chain_Segment != null && (Certificate_Chain_Segment.PayloadBytes.Count >= 1 && Certificate_Chain_Segment.PayloadBytes.Count <= 16))
                    {
                        TestResultObject.UpdateTestResult(TestResult.PASS);
                        TestResultObject.UpdateTestDesc(string.Format("Length of Certificate Chain Segment is {0}", Certificate_Chain_Segment?.PayloadBytes.Count));
                    }
                    else
                    {
                        TestResultObject.UpdateTestResult(TestResult.FAIL);
                        TestResultObject.UpdateTestDesc("Length of Certificate Chain Segment is not in between 1 and 16");
                    }
                    // Timing spans the first to the last Qi message of SEND_CERTIFICATE; First()
                    // throws on an empty list, which lands in the catch block.
                    TestResultObject.Map_TestResult_Timing(SEND_CERTIFICATE.QiMsgs.First().dStartTime, SEND_CERTIFICATE.QiMsgs.Last().dStopTime);
                }
                else
                {
                    TestResultObject.UpdateTestResult(TestResult.BSUT_ERROR);
                    TestResultObject.UpdateTestDesc("BSUT failed to send Certificate");

                }
                // An exception anywhere above skips this line, so the failure is only logged and
                // no subresult is added.
                qITest.AddTest(TestResultObject);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex); }
            return returnval;

        }


        /// <summary>
        /// Builds a status message with no elements and the value 1 for the non-MPP wait.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusElement = new List<StatusMessageElement>();

            return new StatusMessage(statusElement, 1);
        }
        #endregion
    }
}
