/*
 * Runs and judges one authentication test case for a power transmitter. ExecuteTestcase asks the
 * operator whether the transmitter supports authentication. If so, it drives the tester through
 * power-on, waits for messages and stores the captured log in qIvalidationhelpers. ValidateTest
 * must run afterwards: through ValidateSubTest it walks each GET_CERTIFICATE request by index,
 * checks its fields with validateGetCertElements, and checks that the ADT data packets of the
 * matching certificate reply alternate between non-chunked and chunked kinds. Verdicts go into
 * child QITestResult entries on testCase.TestResultObject, labelled TD 8_4_41 or TD 8_4_42
 * depending on the application mode.
 */
using System;
using System.Collections.Generic;
using LordeLix;
using System.Windows.Forms;
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using Newtonsoft.Json;
using WelriNo;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Test case driven through iTestCase: ExecuteTestcase captures the data and ValidateTest
    /// judges it, so they must be called in that order on the same instance.
    /// </summary>
    class TD_8_4_41_TEST_PTX_CPX_POW_S15_OXE_001 : iTestCase
    {
        #region -> VARIABLES

        /// <summary>
        /// Shared tester configuration taken in the constructor; every hardware call, message wait
        /// and captured message list in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with at most one entry per run; ValidateTest reads only index
        /// 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        #endregion

        #region -> PROPERTIES
        /// <summary>
        /// Test case to which this class is associated with.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Communication Object
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// List for storing validating objects
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion
        /// <summary>
        /// Constructor for TD_8_4_41_TEST_PTX_CPX_POW_S15_OXE_001 class
        /// </summary>
        public TD_8_4_41_TEST_PTX_CPX_POW_S15_OXE_001()
        {
            #region -> CODE
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // An empty list here is what makes ValidateTest report INCOMPLETE when no capture took
            // place.
            _qivalidation = new List<QIvalidationhelper>();
            #endregion
        }
        /// <summary>
        /// Execute the test case
        /// </summary>
        #region -> FUNCTIONS
        public bool ExecuteTestcase()
        {
            #region -> VARIABLES
            // Nothing in the method sets this to true, so the return value is always false; the
            // outcome is carried by testCase.TestResultObject instead.
            bool _teststate = false;
            bool bauthState = false;
            DialogResult drw = DialogResult.None;
            #endregion
            // bauthState has just been set to false, so this prompt is shown on every run.
            if (!bauthState)
            {
                // Only a Yes answer continues; No leads to the NonApplicable branch below.
                drw = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo);
                if (drw == DialogResult.Yes)
                    bauthState = true;
            }

            if (bauthState)
            {

                // Started for the test id and stopped at the end of this branch, whether or not
                // the test is selected.
                ObjComm.Start_Service(testCase.TestId);

                // When the test is not selected nothing is captured, so ValidateTest later finds
                // an empty list.
                if (testCase.TestResultObject.m_IsSelected)
                {

                    // The coil is selected before the test case is started, and the same FWPrb
                    // coil type is passed to every following step.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.FWPrb);
                    ObjComm.StartTestCase_V_1_3(41, CoilType.FWPrb, SectionID.Section8_4_11, true, true);
                    // The operator is prompted twice: first to power on at the safe place, then to
                    // keep power on with the FWPrb coil.
                    ObjComm.Pol_UserInteractions(TestAction.PowerOn, CoilType.SAFE_PLACE);
                    ObjComm.Pol_UserInteractions(TestAction.PowerOnMaintain, CoilType.FWPrb);

                    // Blocks until the helper accepts the messages or the five-minute delay
                    // parameter runs out; AddStatusMsgs supplies the connection status texts shown
                    // while it waits.
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Snapshots the messages captured so far as subtest 1 on FWPrb; this is the
                    // entry ValidateTest later judges.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QI_Subtest_1, CoilType.FWPrb));
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // Description and NonApplicable result are set together so ValidateTest can
                // recognise this case and leave it untouched.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NonApplicable);
            }
            return _teststate;
        }

        /// <summary>
        /// validation for TD_8_4_41_TEST_PTX_CPX_POW_S15_OXE_001
        /// </summary>
        public bool ValidateTest()
        {
            // ValidateSubTest always returns false, so this method also returns false on every
            // path.
            bool _teststate = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured log is judged; ValidateSubTest adds its child results to
                // testCase.TestResultObject.
                _teststate = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's current outcome back through UpdateTestResult after
                // the subtest has added its entries.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NonApplicable)
            {
                // Reached only when nothing was captured and the test was not marked
                // NonApplicable, e.g. the test was not selected or the wait produced no log.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return _teststate;
        }
        /// <summary>
        /// Sub Test
        /// </summary>
        private bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool _teststate = false;
            // Both MPP modes report under TD 8_4_42; every other mode keeps the TD 8_4_41 labels
            // set below.
            bool isTD842Mode = QIHelper.QIAppmode == QIAppMode.TPR_MPP || QIHelper.QIAppmode == QIAppMode.TPR_MPP_Ethernet;

            QITestResult QIphase = new QITestResult("TD 8_4_41 : Validate Power transfer phase", 1);
            QITestResult authGetCert = new QITestResult("TD 8_4_41 : Validate GET_CERTIFICATE", 2);
            QITestResult prevADTPwrtrsf = new QITestResult("TD 8_4_41 : Validate PTx ADT data packets in Certificate_Chain 0", 3);
            if (isTD842Mode)
            {
                QIphase = new QITestResult("TD 8_4_42 : Validate Power transfer phase", 1);
                authGetCert = new QITestResult("TD 8_4_42 : Validate GET_CERTIFICATE", 2);
                prevADTPwrtrsf = new QITestResult("TD 8_4_42 : Validate PTx ADT data packets in Certificate_Chain 0", 3);
            }

            AuthenticationHelper objAuthHelper = new AuthenticationHelper();
            // Looks for a Negotiation_phase entry at index 0 in the captured phase list; a null
            // result sends control to the branch that reports QIphase as INCOMPLETE.
            QIPhaseControl qiPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0);
            if (qiPhase != null)
            {
                // Serves as both the request index being looked up and, after the loop, the number
                // of requests found.
                int certCounter = 0;
                AuthMsg authrsp = null;
                // Indices are tried in order from 0, so the first index with no GET_CERTIFICATE
                // ends the loop; a later request after such a gap is never examined.
                while (ObjComm.objhelper.ValidateAuthExpectedMsgs(authGetCert, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, certCounter) != null)
                {
                    // A new result object is built on each pass, so only the one from the final
                    // pass is added after the loop.
                    prevADTPwrtrsf = new QITestResult(string.Format("TD 8_4_41 : Validate PTx ADT data packets in Certificate_Chain {0}", certCounter + 1), 3);
                    if (isTD842Mode)
                        prevADTPwrtrsf = new QITestResult(string.Format("TD 8_4_42 : Validate PTx ADT data packets in Certificate_Chain {0}", certCounter + 1), 3);

                    // Any result this second lookup of the same request records goes to an object
                    // that is never reported, not to authGetCert.
                    QITestResult authrsptest = new QITestResult("", 2);
                    authrsp = ObjComm.objhelper.ValidateAuthExpectedMsgs(authrsptest, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, certCounter);
                    // The certificate reply for the same index supplies the ADT packets checked
                    // below. It may be null, and the loop that follows then runs zero times.
                    // It is looked up before the field checks, so its PASS cannot hide a mismatch.
                    AuthMsg getCertMsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(authGetCert, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CertificateList, certCounter);
                    if (authrsp != null)
                        validateGetCertElements(authrsp, authGetCert);
                    // Passing request checks are not reported; only a FAIL or INCOMPLETE one is
                    // added to the test result.
                    if (authGetCert.TestResult == TestResult.FAIL || authGetCert.TestResult == TestResult.INCOMPLETE)
                    {
                        testobj.AddTest(authGetCert);
                    }
                    // Labelled with the next index, e.g. GET_CERTIFICATE_1 after index 0; when the
                    // loop ends, this unused object is the one that carries the shortfall verdict.
                    authGetCert = new QITestResult(string.Format("TD 8_4_41 : Validate GET_CERTIFICATE_{0}", certCounter + 1), 2);
                    if (isTD842Mode)
                        authGetCert = new QITestResult(string.Format("TD 8_4_42 : Validate GET_CERTIFICATE_{0}", certCounter + 1), 2);
                    certCounter++;

                    // Built fresh for each certificate reply, so the alternation check never mixes
                    // packets from different replies.
                    List<QIMsg> DPTLog = new List<QIMsg>();
                    for (int i = 0; i < getCertMsg?.QiMsgs.Count; i++)
                    {
                        // Keeps only the reply's ADT data packets, in capture order, for the
                        // alternation check below.
                        if (getCertMsg.QiMsgs[i].msgType == MsgType.DPTDataPacket_ADT_SET0 ||
                            getCertMsg.QiMsgs[i].msgType == MsgType.DPTDataPacket_ADT_SET0_Last ||
                            getCertMsg.QiMsgs[i].msgType == MsgType.DPTDataPacket_ADT_SET0_Last_Chunked ||
                            getCertMsg.QiMsgs[i].msgType == MsgType.DPTDataPacket_ADT_SET0_Chunked ||
                            getCertMsg.QiMsgs[i].msgType == MsgType.DPTDataPacket_ADT_SET1 ||
                            getCertMsg.QiMsgs[i].msgType == MsgType.DPTDataPacket_ADT_SET1_Last ||
                            getCertMsg.QiMsgs[i].msgType == MsgType.DPTDataPacket_ADT_SET1_Last_Chunked ||
                            getCertMsg.QiMsgs[i].msgType == MsgType.DPTDataPacket_ADT_SET1_Chunked ||
                            getCertMsg.QiMsgs[i].msgType == MsgType.DPTDataPacket_ADT_SET2 ||
                            getCertMsg.QiMsgs[i].msgType == MsgType.DPTDataPacket_ADT_SET2_Last ||
                            getCertMsg.QiMsgs[i].msgType == MsgType.DPTDataPacket_ADT_SET2_Last_Chunked ||
                            getCertMsg.QiMsgs[i].msgType == MsgType.DPTDataPacket_ADT_SET2_Chunked ||
                            getCertMsg.QiMsgs[i].msgType == MsgType.DPTDataPacket_ADT_SET3 ||
                            getCertMsg.QiMsgs[i].msgType == MsgType.DPTDataPacket_ADT_SET3_Chunked && getCertMsg.QiMsgs[i].msgCategory == MsgCategory.DataPacket)
                        {
                            DPTLog.Add(getCertMsg.QiMsgs[i]);
                        }
                    }

                    if (DPTLog.Count > 0)
                    {
                        // The kind of the first packet picks the expected pattern: a non-chunked
                        // first packet means even positions must be non-chunked, otherwise even
                        // positions must be chunked. Position 0 therefore always matches.
                        if ((DPTLog[0] != null && DPTLog[0].msgType == MsgType.DPTDataPacket_ADT_SET0) ||
                            (DPTLog[0] != null && DPTLog[0].msgType == MsgType.DPTDataPacket_ADT_SET0_Last) ||
                            (DPTLog[0] != null && DPTLog[0].msgType == MsgType.DPTDataPacket_ADT_SET1) ||
                            (DPTLog[0] != null && DPTLog[0].msgType == MsgType.DPTDataPacket_ADT_SET1_Last) ||
                            (DPTLog[0] != null && DPTLog[0].msgType == MsgType.DPTDataPacket_ADT_SET2) ||
                            (DPTLog[0] != null && DPTLog[0].msgType == MsgType.DPTDataPacket_ADT_SET2_Last) ||
                            (DPTLog[0] != null && DPTLog[0].msgType == MsgType.DPTDataPacket_ADT_SET3))
                        {
                            ValidateEvenOddSeq(DPTLog, prevADTPwrtrsf); // even odd
                        }
                        else
                        {
                            ValidateOddEvenSeq(DPTLog, prevADTPwrtrsf);
                        }
                    }
                    else
                    {
                        // An empty packet list on any pass is reported as INCOMPLETE rather than
                        // FAIL.
                        prevADTPwrtrsf.UpdateTestDesc("Power Transmitter Data transport stream is not initialized");
                        prevADTPwrtrsf.UpdateTestResult(TestResult.INCOMPLETE);
                    }
                }
                // The description is added only after the loop, so a failure description from an
                // earlier pass is never overwritten.
                if (prevADTPwrtrsf.TestResult == TestResult.PASS)
                    prevADTPwrtrsf.UpdateTestDesc("Logged ADT packets in Data transport streams are alternatingly in Even and Odd set");
                // When no GET_CERTIFICATE was found at index 0, no ADT result is reported at all.
                if (certCounter > 0)
                    testobj.AddTest(prevADTPwrtrsf);
                // Five requests are needed; e.g. with three found, certCounter is 3 and
                // GET_CERTIFICATE_3 is added as INCOMPLETE. With none found, the unnumbered
                // GET_CERTIFICATE label is added instead.
                if(certCounter<5)
                {
                    authGetCert.UpdateTestResult(TestResult.INCOMPLETE);
                    authGetCert.UpdateTestDesc("Data transport stream opened less than 5 times");
                    testobj.AddTest(authGetCert);
                }

            }
            else
            {
                // Without the phase, no certificate checks run and this is the only entry added.
                QIphase.UpdateTestResult(TestResult.INCOMPLETE);
                QIphase.UpdateTestDesc("BSUT could not enter into Power Trasfer phase..");
                testobj.AddTest(QIphase);
            }
            return _teststate;

        }

        /// <summary>
        /// Add status messages to continue test execution
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstMsgs = new List<StatusMessageElement>();
            // A single expected element: the connection-layer identification response, decoded as
            // IdentificationResponse.
            StatusMessageElement conneclearmsg = new StatusMessageElement(MsgType.Connection_Layer___Identification_Response__mV_3_, false, 1,
                                        MsgDecodedEnum.IdentificationResponse, null);
            // The two texts are what the wait in ExecuteTestcase can report, depending on whether
            // the element has been received.
            conneclearmsg.strReceivedExpData = "Tester established Communication with BSUT.";
            conneclearmsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstMsgs.Add(conneclearmsg);
            // Returned as a fresh object each call; ExecuteTestcase passes it straight to
            // waitforvalidMsgs.
            return new StatusMessage(lstMsgs, 3);
        }
        /// <summary>
        /// Validates whether the GetCertificate contents are correct.
        /// </summary>
        /// <param name="msgGetCert">Get Certificate AuthMsg</param>
        /// <param name="testRes">Test Result entity</param>
        public void validateGetCertElements(AuthMsg msgGetCert, QITestResult testRes)
        {
            // Each field is looked up by its decoded enum; a field that is not found gives null,
            // and the null-conditional compare then treats it as a mismatch.
            QIMsgElement slotNo = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.PartialGroup0__Slot_Number);
            QIMsgElement offset70 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.PartialGroup1__Offset76);
            QIMsgElement offset98 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.PartialGroup2__Offset98);
            QIMsgElement length70 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.PartialGroup1__Length76);
            QIMsgElement length98 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.PartialGroup2__Length98);


            // Any mismatch sets INCOMPLETE, even over a PASS, unless the result is FAIL, and later
            // matches keep it; every check adds a description line.
            if (slotNo?.ParamValue == 0)
            {
                testRes.UpdateTestDesc("Slot number in Get_Certificate was updated as 0 ");
                // A slot match sets PASS outright, so the checks that follow start from PASS
                // whatever state testRes had before.
                testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc("Slot number was not updated as 0 Get_Certificate");
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.INCOMPLETE;
            }

            if (offset70?.ParamValue == 0)
            {
                testRes.UpdateTestDesc("Offset70 field in Get_Certificate was updated as 0");
                // A match keeps PASS only if everything so far passed; e.g. a wrong slot number
                // followed by offsets of 0 still ends INCOMPLETE.
                testRes.UpdateTestResult(testRes.TestResult == TestResult.PASS ? TestResult.PASS : TestResult.INCOMPLETE);
            }
            else
            {
                testRes.UpdateTestDesc("Offset70 was not updated as 0 in Get_Certificate");
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.INCOMPLETE;
            }

            if (offset98?.ParamValue == 0)
            {
                testRes.UpdateTestDesc("Offset98 field in Get_Certificate was updated as 0");
                testRes.UpdateTestResult(testRes.TestResult == TestResult.PASS ? TestResult.PASS : TestResult.INCOMPLETE);

            }
            else
            {
                testRes.UpdateTestDesc("Offset98 was not updated as 0 in Get_Certificate");
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.INCOMPLETE;
            }

            // Length98 must be 0 like the offsets, whereas Length70 below must be 32.
            if (length98?.ParamValue == 0)
            {
                testRes.UpdateTestDesc("Length98 field in Get_Certificate was updated as 0");
                testRes.UpdateTestResult(testRes.TestResult == TestResult.PASS ? TestResult.PASS : TestResult.INCOMPLETE);

            }
            else
            {
                testRes.UpdateTestDesc("Length98 was not updated as 0");
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.INCOMPLETE;
            }


            // Example: slot, offsets and Length98 all 0 but Length70 of 16 gives INCOMPLETE with
            // five description lines added.
            if (length70?.ParamValue == 32)
            {
                testRes.UpdateTestDesc("Length70 field in Get_Certificate was updated as 32");
                testRes.UpdateTestResult(testRes.TestResult == TestResult.PASS ? TestResult.PASS : TestResult.INCOMPLETE);

            }
            else
            {
                testRes.UpdateTestDesc("Length70 was not updated as 32");
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.INCOMPLETE;
            }

        }

        /// <summary>
        /// validates even odd sequence
        /// </summary>
        /// <param name="msgList">messagelist to be validated</param>
        /// <param name="testObj">Tesult object</param>
        public void ValidateEvenOddSeq(List<QIMsg> msgList, QITestResult testObj)
        {
            // Example: [SET0, SET0_Chunked, SET1] passes at each index; [SET0, SET1] fails at
            // index 1 because odd positions must be chunked kinds.
            for (int i = 0; i < msgList.Count; i++)
            {
                if (i % 2 == 0)
                {
                    if (msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET0 ||
                             msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET0_Last ||
                                msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET1 ||
                                   msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET1_Last ||
                                      msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET2 ||
                                         msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET2_Last ||
                                            msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET3)
                    {
                        testObj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.FAIL);
                        // The first mismatch ends the loop, so FAIL is the last result written and
                        // the timestamp given is of that packet.
                        testObj.UpdateTestDesc("ADT mismatch found in Even and Odd sequence, Observed at " + StaticHelpers.FormatTime(msgList[i].dStartTime, Units.MILLI));
                        break;

                    }
                }
                else
                {
                    if (msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET0_Chunked ||
                             msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET0_Last_Chunked ||
                                msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET1_Chunked ||
                                   msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET1_Last_Chunked ||
                                      msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET2_Chunked ||
                                         msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET2_Last_Chunked ||
                                            msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET3_Chunked)
                    {
                        testObj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc("ADT mismatch found in Even and Odd sequence, Observed at " + StaticHelpers.FormatTime(msgList[i].dStartTime, Units.MILLI));
                        break;

                    }
                }
            }
        }
        /// <summary>
        /// validates odd even sequence
        /// </summary>
        /// <param name="msgList">messagelist to be validated</param>
        /// <param name="testObj">Tesult object</param>
        public void ValidateOddEvenSeq(List<QIMsg> msgList, QITestResult testObj)
        {
            // Mirror of ValidateEvenOddSeq: chunked kinds are expected at even positions and
            // non-chunked kinds at odd positions, again stopping at the first mismatch.
            for (int i = 0; i < msgList.Count; i++)
            {
                if (i % 2 == 0)
                {
                    if (msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET0_Chunked ||
                             msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET0_Last_Chunked ||
                                msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET1_Chunked ||
                                   msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET1_Last_Chunked ||
                                      msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET2_Chunked ||
                                         msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET2_Last_Chunked ||
                                            msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET3_Chunked)
                    {
                        testObj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.FAIL);
                        // Unlike the even-odd check, this description carries no timestamp of the
                        // mismatching packet.
                        testObj.UpdateTestDesc("ADT mismatch found in Even Odd sequence");
                        break;

                    }
                }
                else
                {
                    if (msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET0 ||
                             msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET0_Last ||
                                msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET1 ||
                                   msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET1_Last ||
                                      msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET2 ||
                                         msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET2_Last ||
                                            msgList[i].msgType == MsgType.DPTDataPacket_ADT_SET3)
                    {
                        testObj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc("ADT mismatch found in Even Odd sequence");
                        break;

                    }
                }
            }

        }
        #endregion
    }
}
