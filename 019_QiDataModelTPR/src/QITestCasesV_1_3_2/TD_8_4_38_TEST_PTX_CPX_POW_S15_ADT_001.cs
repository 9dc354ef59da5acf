/*
 * Asks the operator whether the transmitter supports authentication, then captures a coil 6
 * message log and grades the GET_CERTIFICATE requests and the ADT packets found in their
 * CERTIFICATE responses. ExecuteTestcase drives the tester and stores the capture as a
 * QIvalidationhelper. ValidateTest grades only the first stored helper, so ExecuteTestcase must
 * run first, and testCase must be set before either call because both dereference it. Grading
 * walks GET_CERT windows by index until the lookup returns null, checks five request fields per
 * window, and keeps at most one ADT packet per response. At least five such packets are needed for
 * the ADT check; all outcomes go to testCase's TestResultObject as numbered sub-results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using LordeLix;
using AppFrameWork;
using System.Windows.Forms;
using TelroTraTPR;
using PelvoTec;
using PacketModuleLib;
using AuthenticationHelper = ElteNor.AuthenticationHelper;





namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_8_4_38_TEST_PTX_CPX_POW_S15_ADT_001 : iTestCase
    {
        #region private members

        /// <summary>
        /// Tester communication object fetched in the constructor; every tester call, the phase and
        /// message lookups and the stream's AuthMsgList are reached through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest, which grades element 0 only; an
        /// empty list means nothing was captured.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;


        #endregion
        #region Constructors

        public TD_8_4_38_TEST_PTX_CPX_POW_S15_ADT_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        #region Public Methods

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

        /// <summary>
        /// The operator's answer picks the path: Yes starts the service and, when the test is
        /// selected, runs test 38 on coil 6 and stores the capture; any other answer marks the test
        /// NotSelected, which ValidateTest then leaves untouched.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool res = false;
            bool checkauth = false;
            DialogResult dr = DialogResult.None;
            if (!checkauth)
            {
                dr = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null);
                if (dr == DialogResult.Yes)
                    checkauth = true;
            }

            if (checkauth)
            {
                // Once the service is started, Stop_Service below runs whether or not the test is
                // selected, so a deselected test still stops it.
                ObjComm.Start_Service(testCase.TestId, isubsample: 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase_V_1_3(38, CoilType.Coil6, SectionID.Eight);
                    ObjComm.Pol_UserInteractions(TestAction.SetupVerification, CoilType.Default);
                    ObjComm.Pol_UserInteractions(TestAction.CoilRemoval, CoilType.Coil6);
                    // The wait uses the PT2TR_ACK status definition from AddStatusMsgs, so the
                    // operator sees whether communication with the BSUT has been established while
                    // messages are collected.
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Each run appends one helper; a second run on the same instance adds another,
                    // but ValidateTest still grades element 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.Coil6));
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), IOPDeatchHandle: false);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NotSelected);
            }
            return res;
        }

        /// <summary>
        /// Grades the first capture and writes the resulting outcome back through UpdateTestResult.
        /// With no capture, a NotSelected result is kept as it is, and any other result becomes
        /// NotTested with a re-run hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool bStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);

            }
            else if (this.testCase.TestResultObject.TestResult != TestResult.NotSelected)
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bStatus;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Builds three sub-results titled for TD 8_4_38, or 8_4_39 in the System_15HJ and
        /// System_15HJV modes, and grades authentication messages only after the PTtoTRconfig phase
        /// is found.
        /// </summary>
        private bool ValidateTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool bStatus = false;
            QITestResult objResult1 = new QITestResult("TD 8_4_38 : Validate Power transfer phase", 1);
            QITestResult get_cert_Result = new QITestResult("TD 8_4_38 : Validate GET_CERTIFICATE", 2);
            QITestResult ADT_datachk = new QITestResult("TD 8_4_38 : Validate PTx ADT data packets", 3);

            if (QIHelper.QIAppmode == QIAppMode.System_15HJ || QIHelper.QIAppmode == QIAppMode.System_15HJV)
            {
                objResult1 = new QITestResult("TD 8_4_39 : Validate Power transfer phase", 1);
                get_cert_Result = new QITestResult("TD 8_4_39 : Validate GET_CERTIFICATE", 2);
                ADT_datachk = new QITestResult("TD 8_4_39 : Validate PTx ADT data packets", 3);
            }
            AuthenticationHelper auth_Okay = new AuthenticationHelper();
            // A null phase skips all authentication grading and records only the NotTested
            // power-transfer sub-result.
            QIPhaseControl poContquery = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTtoTRconfig, 0, 0, MsgType.NONE);
            if (poContquery != null)
            {
                int getcertwindex = 0;
                List<QIMsg> ADTpktsgot = new List<QIMsg>();
                bool getcertstarted = false;
                AuthMsg getcertackmsg = null;
                // Each pass handles one GET_CERT window by index, starting at 0; the loop ends at
                // the first index whose GET_CERT lookup returns null.
                while (ObjComm.objhelper.ValidateAuthExpectedMsgs(get_cert_Result, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERT, getcertwindex, true) != null)
                {
                    // The second GET_CERT lookup records into this throwaway result, so only the
                    // loop condition's lookup and the CERTIFICATE lookup write to get_cert_Result.
                    QITestResult res = new QITestResult("", 2);
                    getcertackmsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(res, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERT, getcertwindex, true);
                    // The response is looked up before the field checks, so its PASS cannot hide a
                    // field mismatch.
                    AuthMsg respmesg = ObjComm.objhelper.ValidateAuthExpectedMsgs(get_cert_Result, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE, getcertwindex, true);
                    if (getcertackmsg != null)
                        validateGetCertElements(getcertackmsg, get_cert_Result);
                    getcertstarted = true;
                    getcertwindex++;
                    // When no CERTIFICATE response was found, the ?. makes the bound null, the
                    // comparison is false and the loop is skipped. The break keeps only the first
                    // ADT packet per response, so ADTpktsgot grows by at most one per window;
                    // EPP_PTCx_ADT_5 counts only with SpecialCode_High, every other listed type in
                    // any category.
                    for (int i = 0; i < respmesg?.QiMsgs.Count; i++)
                    {
                        if (respmesg.QiMsgs[i].msgType == MsgType.PTRx_ADT || respmesg.QiMsgs[i].msgType == MsgType.PTCx_ADT || respmesg.QiMsgs[i].msgType == MsgType.PER_TRx_ADT || respmesg.QiMsgs[i].msgType == MsgType.PER_TCx_ADT || respmesg.QiMsgs[i].msgType == MsgType.EPP_PTRx_ADT_1 || respmesg.QiMsgs[i].msgType == MsgType.EPP_PTCx_ADT_1 || respmesg.QiMsgs[i].msgType == MsgType.EPP_PTRx_ADT_2 || respmesg.QiMsgs[i].msgType == MsgType.EPP_PTCx_ADT_2 || respmesg.QiMsgs[i].msgType == MsgType.EPP_PTRx_ADT_3 || respmesg.QiMsgs[i].msgType == MsgType.EPP_PTCx_ADT_3 || respmesg.QiMsgs[i].msgType == MsgType.EPP_PTRx_ADT_4 || respmesg.QiMsgs[i].msgType == MsgType.EPP_PTCx_ADT_4 || respmesg.QiMsgs[i].msgType == MsgType.EPP_PTRx_ADT_5 || (respmesg.QiMsgs[i].msgType == MsgType.EPP_PTCx_ADT_5 && respmesg.QiMsgs[i].msgCategory == MsgCategory.SpecialCode_High))
                        {
                            ADTpktsgot.Add(respmesg.QiMsgs[i]);
                            break;
                        }
                    }
                    // Only FAIL or NotTested windows are added to testobj; a passing window's
                    // result is simply replaced by the next one.
                    if (get_cert_Result.TestResult == TestResult.FAIL || get_cert_Result.TestResult == TestResult.NotTested)
                        testobj.AddTest(get_cert_Result, true);
                    // getcertwindex is already incremented here, so the result made after window 0
                    // is suffixed _2 and serves window 1; window n is reported as _(n+1) for n of
                    // 1 or more.
                    get_cert_Result = new QITestResult("TD 8_4_38 : Validate GET_CERTIFICATE_" + (getcertwindex + 1), 2);
                    if (QIHelper.QIAppmode == QIAppMode.System_15HJ)
                        get_cert_Result = new QITestResult("TD 8_4_39 : Validate GET_CERTIFICATE_" + (getcertwindex + 1), 2);
                }
                if (getcertstarted)
                {
                    // Example: eight windows with an ADT packet in six responses give a count of 6
                    // and are graded; four give NotTested.
                    if (ADTpktsgot.Count >= 5)
                    {
                        // PTRx-side types set PASS and PTCx-side types set FAIL, and each packet
                        // adds its type and start time to the description before the sub-result is
                        // added once.
                        for (int d = 0; d < ADTpktsgot.Count; d++)
                        {
                            if (ADTpktsgot[d].msgType == MsgType.PTRx_ADT || ADTpktsgot[d].msgType == MsgType.PER_TRx_ADT || ADTpktsgot[d].msgType == MsgType.EPP_PTRx_ADT_1 || ADTpktsgot[d].msgType == MsgType.EPP_PTRx_ADT_2 || ADTpktsgot[d].msgType == MsgType.EPP_PTRx_ADT_3 || ADTpktsgot[d].msgType == MsgType.EPP_PTRx_ADT_4 || ADTpktsgot[d].msgType == MsgType.EPP_PTRx_ADT_5)
                                ADT_datachk.UpdateTestResult(TestResult.PASS);
                            else
                                ADT_datachk.UpdateTestResult(TestResult.FAIL);
                            ADT_datachk.UpdateTestDesc(string.Format("{0} was found after ADC/auth packet at {1}", ADTpktsgot[d].msgType, StaticHelpers.FormatTime(ADTpktsgot[d].dStartTime, Units.SECONDS)));
                        }
                        ADT_datachk.UpdateTestDesc(string.Format("Total number of ADT packets logged and validated from Certificate_Chain is: {0}", ADTpktsgot.Count));
                        testobj.AddTest(ADT_datachk, true);
                    }
                    else
                    {
                        ADT_datachk.UpdateTestResult(TestResult.NotTested);
                        ADT_datachk.UpdateTestDesc("TPR cannot log 5 Power Transmitter ADT data packets");
                        testobj.AddTest(ADT_datachk, true);
                    }
                }
                else
                {
                    // Reached when the GET_CERT lookup at index 0 returns null, so no window was
                    // handled.
                    get_cert_Result.UpdateTestResult(TestResult.NotTested);
                    get_cert_Result.UpdateTestDesc("Get_Certificate sequence was not initiated.");
                    testobj.AddTest(get_cert_Result, true);
                }
            }
            else
            {
                objResult1.UpdateTestResult(TestResult.NotTested);
                objResult1.UpdateTestDesc("BSUT could not enter into Power Trasfer phase..");
                testobj.AddTest(objResult1, true);
            }
            return bStatus;
        }

        /// <summary>
        /// Builds the wait condition used by ExecuteTestcase: one element watching for PT2TR_ACK,
        /// with the texts shown when it has or has not been received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatusMsgelements = new List<StatusMessageElement>();
            StatusMessageElement objStatmsg1 = new StatusMessageElement(MsgType.PT2TR_ACK, false, 1, MsgDecodedEnum.Direction);
            objStatmsg1.strReceivedExpData = "Tester established Communication with BSUT.";
            objStatmsg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lststatusMsgelements.Add(objStatmsg1);

            return new StatusMessage(lststatusMsgelements, 3);
        }

        /// <summary>
        /// Reads five decoded fields from the GET_CERT message and expects Slot_Number, Offset70,
        /// Offset98 and Length98 to be 0 and Length70 to be 16; a field that is not found counts as
        /// a mismatch.
        /// </summary>
        public void validateGetCertElements(AuthMsg msgGetCert, QITestResult testRes)
        {
            QIMsgElement SlotN = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Slot_Number);
            QIMsgElement Offset70 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Offset70);
            QIMsgElement Offset98 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Offset98);
            QIMsgElement Length70 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Length70);
            QIMsgElement Length98 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Length98);
            // Any mismatch sets NotTested, even over a PASS, unless the result is FAIL, and later
            // matches keep it, while every check adds a line to the description.
            if (SlotN != null && SlotN.ParamValue == 0)
            {
                testRes.UpdateTestDesc(string.Format("Slot number was updated as 0 Get_Certificate"));
                testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc(string.Format("Slot number was not updated as 0 Get_Certificate"));
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.NotTested;
            }
            if (Offset70 != null && Offset70.ParamValue == 0)
            {
                testRes.UpdateTestDesc(string.Format("Offset70 field was updated as 0 in Get_Certificate"));
                testRes.UpdateTestResult(testRes.TestResult == TestResult.PASS ? TestResult.PASS : TestResult.NotTested);
            }
            else
            {
                testRes.UpdateTestDesc(string.Format("Offset70 was not updated as 0 in Get_Certificate"));
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.NotTested;
            }
            if (Offset98 != null && Offset98.ParamValue == 0)
            {
                testRes.UpdateTestDesc(string.Format("Offset98 field was updated as 0 in Get_Certificate"));
                testRes.UpdateTestResult(testRes.TestResult == TestResult.PASS ? TestResult.PASS : TestResult.NotTested);
            }
            else
            {
                testRes.UpdateTestDesc(string.Format("Offset98 was not updated as 0 in Get_Certificate"));
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.NotTested;
            }
            if (Length98 != null && Length98.ParamValue == 0)
            {
                testRes.UpdateTestDesc(string.Format("Length98 field was updated as 0"));
                testRes.UpdateTestResult(testRes.TestResult == TestResult.PASS ? TestResult.PASS : TestResult.NotTested);
            }
            else
            {
                testRes.UpdateTestDesc(string.Format("Length98 was not updated as 0"));
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.NotTested;
            }
            if (Length70 != null && Length70.ParamValue == 16)
            {
                testRes.UpdateTestDesc(string.Format("Length70 field was updated as 16"));
                testRes.UpdateTestResult(testRes.TestResult == TestResult.PASS ? TestResult.PASS : TestResult.NotTested);
            }
            else
            {
                testRes.UpdateTestDesc(string.Format("Length70 was not updated as 16"));
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.NotTested;
            }
        }
        #endregion
    }
}
