/*
 * Asks the operator whether the transmitter supports authentication, then captures a coil 6
 * message log and checks that ADT packets inside certificate responses are repeated byte for byte.
 * ExecuteTestcase drives the tester and stores the capture; ValidateTest grades only the first
 * stored capture, so ExecuteTestcase must run first and testCase must be set before either call.
 * For each GET_CERT window the request fields are checked, and within the CERTIFICATE response a
 * logged ADT is compared with the message GetQImessageResponse pairs with a later DSR whose
 * response field is 0. CheckADT_ODDEVEN decides which message types count as ADT, and fewer than
 * five windows leave a NotTested GET_CERTIFICATE result.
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
    class TD_8_4_39_TEST_PTX_CPX_POW_S15_ADT_002 : iTestCase
    {
        #region private members
        /// <summary>
        /// Tester communication object fetched in the constructor; every tester call, the message
        /// lookups and the stream's AuthMsgList are reached through it.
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

        public TD_8_4_39_TEST_PTX_CPX_POW_S15_ADT_002()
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
        /// Only a Yes answer runs the test; any other answer marks it NotSelected, which
        /// ValidateTest then leaves untouched.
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
                ObjComm.Start_Service(testCase.TestId, isubsample: 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Coil 6 is selected on the tester before StartTestCase_V_1_3 is given the
                    // same coil for test 39.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Coil6, false);
                    ObjComm.StartTestCase_V_1_3(39, CoilType.Coil6, SectionID.Eight);
                    ObjComm.Pol_UserInteractions(TestAction.SetupVerification, CoilType.Default);
                    ObjComm.Pol_UserInteractions(TestAction.CoilRemoval, CoilType.Coil6);
                    // The wait uses the PT2TR_ACK status definition from AddStatusMsgs, so the
                    // operator is told whether communication with the BSUT has been established.
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.Coil6));
                }
                // Runs whether or not the test is selected, so a started service is stopped in
                // both cases.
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
        /// With no capture, a NotSelected result is kept, and any other result becomes NotTested
        /// with a re-run hint.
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
        /// Builds three sub-results titled for TD 8_4_39, or 8_4_40 in the System_15HJ and
        /// System_15HJV modes; authentication messages are graded only after the PTtoTRconfig phase
        /// is found, and a null phase records only the NotTested power-transfer result.
        /// </summary>
        private bool ValidateTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool bStatus = false;
            QITestResult objResult1 = new QITestResult("TD 8_4_39 : Validate Power transfer phase", 1);
            QITestResult get_cert_Result = new QITestResult("TD 8_4_39 : Validate GET_CERTIFICATE", 2);
            QITestResult ADT_datachk = new QITestResult("TD 8_4_39 : Validate logged ADT Header and data content", 3);

            if (QIHelper.QIAppmode == QIAppMode.System_15HJ || QIHelper.QIAppmode == QIAppMode.System_15HJV)
            {
                objResult1 = new QITestResult("TD 8_4_40 : Validate Power transfer phase", 1);
                get_cert_Result = new QITestResult("TD 8_4_40 : Validate GET_CERTIFICATE", 2);
                ADT_datachk = new QITestResult("TD 8_4_40 : Validate logged ADT Header and data content", 3);
            }
            AuthenticationHelper auth_Okay = new AuthenticationHelper();
            QIPhaseControl poContquery = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTtoTRconfig, 0, 0, MsgType.NONE);
            if (poContquery != null)
            {
                int getcertwindex = 0;
                AuthMsg getcertackmsg = null;
                // Each pass handles one GET_CERT window by index from 0; the loop stops at the
                // first index whose GET_CERT lookup returns null.
                while (ObjComm.objhelper.ValidateAuthExpectedMsgs(get_cert_Result, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERT, getcertwindex, true) != null)
                {
                    // The second GET_CERT lookup writes into this throwaway result, so
                    // get_cert_Result is touched only by the loop condition, the CERTIFICATE
                    // lookup and the field checks.
                    QITestResult res = new QITestResult("", 2);
                    getcertackmsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(res, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERT, getcertwindex, true);
                    // The response is looked up before the field checks, so its PASS cannot hide a
                    // field mismatch.
                    AuthMsg respmesg = ObjComm.objhelper.ValidateAuthExpectedMsgs(get_cert_Result, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE, getcertwindex, true);
                    if (getcertackmsg != null)
                        validateGetCertElements(getcertackmsg, get_cert_Result);
                    // Only FAIL or NotTested windows are added to testobj; a passing result is
                    // replaced without being recorded.
                    if (get_cert_Result.TestResult == TestResult.FAIL || get_cert_Result.TestResult == TestResult.NotTested)
                        testobj.AddTest(get_cert_Result, true);
                    // The suffix uses the index before the increment below, so the result made
                    // after window 0 is suffixed _0 and serves window 1; window n is reported as
                    // _(n-1) for n of 1 or more.
                    get_cert_Result = new QITestResult("TD 8_4_39 : Validate GET_CERTIFICATE_" + getcertwindex, 2);
                    if (QIHelper.QIAppmode == QIAppMode.System_15HJ || QIHelper.QIAppmode == QIAppMode.System_15HJV)
                        get_cert_Result = new QITestResult("TD 8_4_40 : Validate GET_CERTIFICATE_" + getcertwindex, 2);
                    getcertwindex++;

                    // adtMsg holds the latest qualifying ADT seen so far in this response, and
                    // adtFound stays true for every later DSR in the same response; both start
                    // fresh for each window.
                    QIMsg adtMsg = null;
                    bool adtFound = false;
                    // When no CERTIFICATE response was found, the ?. makes the bound null, the
                    // comparison is false and the scan is skipped.
                    for (int k = 0; k < respmesg?.QiMsgs.Count; k++)
                    {
                        // Only ADT types that also carry SpecialCode_High qualify here, on top of
                        // the type list in CheckADT_ODDEVEN.
                        if (CheckADT_ODDEVEN(respmesg.QiMsgs[k]) && respmesg.QiMsgs[k].msgCategory == MsgCategory.SpecialCode_High)
                        {
                            adtMsg = respmesg.QiMsgs[k];
                            adtFound = true;
                        }
                        // Only DSR messages with SpecialCode_Low are graded, and one that appears
                        // before any qualifying ADT in the response fails the sub-result.
                        if (respmesg.QiMsgs[k].msgType == MsgType.Data_Stream_Response && respmesg.QiMsgs[k].msgCategory == MsgCategory.SpecialCode_Low)
                        {
                            if (adtFound)
                            {
                                QIMsgElement dsrResponse = ObjComm.objhelper.GetQIdecodedElement(respmesg.QiMsgs[k].iMsgElements, MsgDecodedEnum.DSRResponse);
                                // A DSR whose DSRResponse element is missing or not 0 is skipped
                                // without changing the result.
                                if (dsrResponse != null && dsrResponse.ParamValue == 0)
                                {
                                    QIMsg adtResponse = ObjComm.objhelper.GetQImessageResponse(respmesg.QiMsgs, respmesg.QiMsgs[k], MsgDecodedEnum.Direction);
                                    // CheckADT_ODDEVEN returns false for null, so a DSR with no
                                    // paired message also fails as not found.
                                    if (CheckADT_ODDEVEN(adtResponse))
                                    {
                                        // Equal lengths are compared byte by byte: each equal byte
                                        // passes PASS to UpdateTestResult and each differing byte
                                        // passes FAIL with its index and both start times.
                                        // Example: two 8-byte packets that differ only at byte 3
                                        // log one mismatch naming byte 3.
                                        if (adtMsg.PktByteList.Count == adtResponse.PktByteList.Count)
                                        {
                                            for (int b = 0; b < adtMsg.PktByteList.Count; b++)
                                            {
                                                if (adtMsg.PktByteList[b] == adtResponse.PktByteList[b])
                                                {
                                                    ADT_datachk.UpdateTestResult(TestResult.PASS);
                                                }
                                                else
                                                {
                                                    ADT_datachk.UpdateTestResult(TestResult.FAIL);
                                                    ADT_datachk.UpdateTestDesc(string.Format("Byte {0} mismatches between logged ADT packets at {1} and {2}", b, StaticHelpers.FormatTime(adtMsg.dStartTime, Units.SECONDS), StaticHelpers.FormatTime(adtResponse.dStartTime, Units.SECONDS)));
                                                }
                                            }
                                            // getcertwindex was already incremented, so
                                            // identical-packet notes are written only for windows
                                            // 0 to 4; the break then ends this response's scan
                                            // after its first compared pair.
                                            if (getcertwindex <= 5 && ADT_datachk.TestResult == TestResult.PASS)
                                                ADT_datachk.UpdateTestDesc("Logged ADT packets at " + StaticHelpers.FormatTime(adtMsg.dStartTime, Units.SECONDS) + " and " + StaticHelpers.FormatTime(adtResponse.dStartTime, Units.SECONDS) + " are identical.");
                                            break;
                                        }
                                        // Reached only when the byte counts differ; the scan
                                        // continues, so a later DSR in the same response can still
                                        // be compared.
                                        ADT_datachk.UpdateTestResult(TestResult.FAIL);
                                        ADT_datachk.UpdateTestDesc("Number of bytes between logged ADT packets are not matching in Certificate chain.");
                                    }
                                    else
                                    {
                                        ADT_datachk.UpdateTestResult(TestResult.FAIL);
                                        ADT_datachk.UpdateTestDesc("ADT response not found for DSR[NAK] packet.");
                                    }
                                }
                            }
                            else
                            {
                                ADT_datachk.UpdateTestResult(TestResult.FAIL);
                                ADT_datachk.UpdateTestDesc("ADT was not found before DSR[NAK] packet.");
                            }
                        }
                    }
                }
                // The ADT sub-result is added once after all windows, even when no window was
                // handled, in which case this method never updated it.
                testobj.AddTest(ADT_datachk, true);
                // Example: three GET_CERT windows leave getcertwindex at 3, so the freshly made
                // get_cert_Result is added as NotTested with the re-run hint.
                if (getcertwindex < 5)
                {
                    get_cert_Result.UpdateTestResult(TestResult.NotTested);
                    get_cert_Result.UpdateTestDesc("Minimum 5 DSR Nak required to perform validation, Please Re-run te test case.");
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
        /// a mismatch, and every check adds a line to the description.
        /// </summary>
        public void validateGetCertElements(AuthMsg msgGetCert, QITestResult testRes)
        {
            QIMsgElement SlotN = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Slot_Number);
            QIMsgElement Offset70 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Offset70);
            QIMsgElement Offset98 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Offset98);
            QIMsgElement Length70 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Length70);
            QIMsgElement Length98 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Length98);
            // The slot check is the only one that asks for PASS outright; each later match keeps
            // PASS only if the result is already PASS and otherwise passes NotTested. A mismatch
            // sets NotTested directly unless the result is FAIL, so a single wrong field, such as
            // Length70 of 0, leaves no PASS.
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


        /// <summary>
        /// Returns true for the listed PTRx and PTCx ADT types in any category, and for
        /// EPP_PTRx_ADT_0 only with SpecialCode_High; a null message returns false, which lets
        /// callers pass an unpaired response directly.
        /// </summary>
        public bool CheckADT_ODDEVEN(QIMsg msg)
        {
            bool isAssocADT = false;

            if (msg != null && (msg.msgType == MsgType.PTRx_ADT ||
                              msg.msgType == MsgType.PTCx_ADT ||
                              msg.msgType == MsgType.PER_TRx_ADT ||
                              msg.msgType == MsgType.PER_TCx_ADT ||
                              msg.msgType == MsgType.EPP_PTRx_ADT_1 ||
                              msg.msgType == MsgType.EPP_PTCx_ADT_1 ||
                              msg.msgType == MsgType.EPP_PTRx_ADT_2 ||
                              msg.msgType == MsgType.EPP_PTCx_ADT_2 ||
                              msg.msgType == MsgType.EPP_PTRx_ADT_3 ||
                              msg.msgType == MsgType.EPP_PTCx_ADT_3 ||
                              msg.msgType == MsgType.EPP_PTRx_ADT_4 ||
                              msg.msgType == MsgType.EPP_PTCx_ADT_4 ||
                              msg.msgType == MsgType.EPP_PTRx_ADT_5 ||
                              msg.msgType == MsgType.EPP_PTCx_ADT_5 ||
                              (msg.msgType == MsgType.EPP_PTRx_ADT_0 && msg.msgCategory==MsgCategory.SpecialCode_High))
                              )
            {
                isAssocADT = true;
            }
            return isAssocADT;
        }
        #endregion
    }
}
