/*
 * Checks that a transmitter supporting authentication sends ADC data packets while certificate
 * requests are exchanged during power transfer on the secondary coil. ExecuteTestcase first asks
 * the operator whether the transmitter supports authentication. On No it marks the case
 * NotSelected and captures nothing; otherwise it drives the tester into power transfer and stores
 * the capture in qIvalidationhelpers. ValidateTest then walks each GET_CERTIFICATE in the stream's
 * authentication message list and checks each request's fields through validateGetCertElements. It
 * also collects transmitter extended packets around each request and response, and grades those
 * packets by their request field once at least ten are collected. Sub-result titles switch from TD
 * 8_4_37 to TD 8_4_38 in the EPP and EPP5 authenticator app modes.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_8_4_37_TEST_PTX_CPX_POW_S15_ADC_001 : iTestCase
    {
        #region Properties

        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        private QiDataResultsModel.TestCaseDetails testObj = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Filled by ExecuteTestcase; only index 0 is graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        #endregion


        public TD_8_4_37_TEST_PTX_CPX_POW_S15_ADC_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// isAPAAbsent starts false, so the prompt is always shown; a Yes answer sets it true, and
        /// only then does the test run.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool TestExecution = false;
            bool isAPAAbsent = false;
            DialogResult result = DialogResult.None;
            if (!isAPAAbsent)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (result == DialogResult.Yes)
                    isAPAAbsent = true;
            }
            if (isAPAAbsent)
            {
                ObjComm.Start_Service(testCase.TestId);

                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    // The coil selection is switched to secondary before test 37 starts on section
                    // A9; the ping wait names the primary coil while power transfer is started on
                    // the secondary.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Secondary, false);
                    ObjComm.StartTestCase_V_1_3(37, CoilType.Secondary, SectionID.A9, true);
                    ObjComm.Pol_UserInteractions(TestAction.WaitForPingPhase, CoilType.Primary);
                    ObjComm.Pol_UserInteractions(TestAction.StartPowerTranfer, CoilType.Secondary);
                    // Passes 30 and the five-minute delay timing parameter to the wait, together
                    // with the expected messages from AddStatusMsgs.
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Target1, CoilType.Secondary));
                }

                // Runs even when the case is not selected, so each Start_Service above gets a
                // matching stop.
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // ValidateTest checks for this NotSelected result, so a case skipped by the
                // operator is not later turned INCOMPLETE.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NotSelected);
            }
            return TestExecution;
        }

        /// <summary>
        /// With a capture, grading is delegated and the TestResult is passed back through
        /// UpdateTestResult; without one, the case becomes INCOMPLETE unless ExecuteTestcase
        /// already marked it NotSelected.
        /// </summary>
        public bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else if (testCase.TestResultObject.TestResult != TestResult.NotSelected)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return ret;
        }

        /// <summary>
        /// Adds sub-results to testobj; each call builds fresh sub-result objects.
        /// </summary>
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {

            bool retval = false;

            QITestResult testPowerTranf = new QITestResult("TD 8_4_37 : Validate Power transfer phase", 1);
            QITestResult testGetCertificate0Only = new QITestResult("TD 8_4_37 : Validate GET_CERTIFICATE_0", 2);
            QITestResult testChallengePTX = new QITestResult("TD 8_4_37 : Validate PTx ADC data packets", 3);
            // In either authenticator mode, the three titles are rebuilt under TD 8_4_38 with the
            // same numbers.
            if (QIHelper.QIAppmode == QIAppMode.EPP5_Authenticator || QIHelper.QIAppmode == QIAppMode.EPP_Authenticator)
            {
                testPowerTranf = new QITestResult("TD 8_4_38 : Validate Power transfer phase", 1);
                testGetCertificate0Only = new QITestResult("TD 8_4_38 : Validate GET_CERTIFICATE_0", 2);
                testChallengePTX = new QITestResult("TD 8_4_38 : Validate PTx ADC data packets", 3);
            }
            AuthenticationHelper validateAuth = new AuthenticationHelper();
            // Without a WPT_TC_PTP phase (looked up with 0 and 0), only the power transfer
            // sub-result is added, as INCOMPLETE.
            QIPhaseControl qIPCntrlPowerTransfer = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.WPT_TC_PTP, 0, 0);
            if (qIPCntrlPowerTransfer != null)
            {
                Int32 cntChallenges = 0;
                List<QIMsg> adcmsginlist = new List<QIMsg>();
                bool isvalidgetcertificate = false;
                AuthMsg msgGetRespFirstCertificate = null;
                // Each pass handles the GET_CERTIFICATE at index cntChallenges, and the loop stops
                // at the first index with none. For example, with three requests, indices 0, 1 and
                // 2 are handled and the lookup at 3 ends the loop.
                while (ObjComm.objhelper.ValidateAuthExpectedMsgs(testGetCertificate0Only, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, cntChallenges) != null)
                {
                    QITestResult testGetCert = new QITestResult("", 2);
                    // The same request is fetched again with a scratch result object, so this
                    // lookup's outcome stays off the reported sub-result.
                    msgGetRespFirstCertificate = ObjComm.objhelper.ValidateAuthExpectedMsgs(testGetCert, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, cntChallenges);
                    // The response is looked up before the field checks, so its PASS cannot hide a
                    // field mismatch.
                    AuthMsg msgResp;
                    msgResp = ObjComm.objhelper.ValidateAuthExpectedMsgs(testGetCertificate0Only, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE_RESPONSE, cntChallenges);
                    if (msgGetRespFirstCertificate != null)
                        validateGetCertElements(msgGetRespFirstCertificate, testGetCertificate0Only);
                    isvalidgetcertificate = true;
                    // The sub-result for this request is added only when it is INCOMPLETE or PASS.
                    if (testGetCertificate0Only.TestResult == TestResult.INCOMPLETE || testGetCertificate0Only.TestResult == TestResult.PASS)
                        testobj.AddTest(testGetCertificate0Only);
                   
                    // A fresh sub-result is titled for the next index; for example, after request
                    // 0 it reads GET_CERTIFICATE_1.
                    testGetCertificate0Only = new QITestResult(string.Format("TD 8_4_37 : Validate GET_CERTIFICATE_{0}", (cntChallenges + 1)), 2);
                    if (QIHelper.QIAppmode == QIAppMode.EPP5_Authenticator || QIHelper.QIAppmode == QIAppMode.EPP_Authenticator)
                        testGetCertificate0Only = new QITestResult(string.Format("TD 8_4_38 : Validate GET_CERTIFICATE_{0}", (cntChallenges + 1)), 2);
                    cntChallenges = cntChallenges + 1;

                    QIMsg msgstopget;

                    QIMsg msg3;
                    // Only when both the request and its response were found, QiMsgList is
                    // searched for a receiver End_Power_Transfer with 51, passing the global index
                    // of the request's last packet and of the response's first packet.
                    if (msgGetRespFirstCertificate != null && msgResp != null)
                    {
                        msgstopget = ObjComm.objhelper.GetExpetedLastAuthQiMessage(ObjComm.m_StrmSrv.QiMsgList, MsgType.ReceiverAuth, MsgDecodedEnum.End_Power_Transfer, 51, msgGetRespFirstCertificate.QiMsgs[msgGetRespFirstCertificate.QiMsgs.Count - 1].GlobalPktIndex, msgResp.QiMsgs[0].GlobalPktIndex);
                        if (msgstopget != null)
                        {
                            // The reply to that message is collected only when it is a transmitter
                            // auth packet of the extended category.
                            msg3 = ObjComm.objhelper.GetQImessageResponse(ObjComm.m_StrmSrv.QiMsgList, msgstopget, MsgDecodedEnum.AdditionalQIPacket);
                            if ((msg3 != null && msg3.msgType == MsgType.TransmitterAuth && msg3?.msgCategory == MsgCategory.Extended))
                            {
                                adcmsginlist.Add(msg3);
                            }
                        }
                    }
                    // A null msgResp makes the comparison with null false, so the loop is skipped;
                    // otherwise each transmitter extended packet of the response is collected,
                    // next to any collected above.
                    for (int x = 0; x < msgResp?.QiMsgs.Count; x++)
                    {
                        if (msgResp.QiMsgs[x].msgType == MsgType.TransmitterAuth && msgResp.QiMsgs[x].msgCategory == MsgCategory.Extended)
                        {
                            adcmsginlist.Add(msgResp.QiMsgs[x]);
                        }
                    }
                }
                // This is true once any request was found.
                if (isvalidgetcertificate)
                {
                    // Fewer than ten collected packets gives INCOMPLETE, not FAIL; for example,
                    // nine packets fall to the else branch.
                    if (adcmsginlist.Count >= 10)
                    {
                        QIMsgElement msgelem = null;
                        for (int i = 0; i < adcmsginlist.Count; i++)
                        {
                            // Packets without a request field are skipped. Each packet that has
                            // one updates the result: 0, 2, 5 and 17 to 30 give FAIL, and any
                            // other value gives PASS; for example, 16 and 31 pass while 17 fails.
                            msgelem = ObjComm.objhelper.GetQIdecodedElement(adcmsginlist[i].iMsgElements, MsgDecodedEnum.QIRequestField);
                            if (msgelem != null)
                            {
                                if (msgelem.ParamValue == 0 || msgelem.ParamValue == 2 || msgelem.ParamValue == 5 || (msgelem.ParamValue > 16 && msgelem.ParamValue < 31))
                                    testChallengePTX.UpdateTestResult( TestResult.FAIL);
                                else
                                    testChallengePTX.UpdateTestResult(TestResult.PASS);
                                testChallengePTX.UpdateTestDesc(string.Format("Logged ADC packet with Request field value is: {0}, observed at {1}", msgelem.ParamValue, StaticHelpers.FormatTime(adcmsginlist[i].dStartTime, Units.SECONDS)));
                            }
                        }
                        // After the per-packet updates, the description gets the total count of
                        // collected packets.
                        testChallengePTX.UpdateTestDesc(string.Format("Total number of ADC packets logged and validated from Certificate_Chain is: {0}", adcmsginlist.Count));
                        testobj.AddTest(testChallengePTX);
                    }
                    else
                    {
                        testChallengePTX.UpdateTestResult( TestResult.INCOMPLETE);
                        testChallengePTX.UpdateTestDesc("Failed to receive atleast 10 PTx ADC data packet");
                        testobj.AddTest(testChallengePTX);
                    }

                }
                else
                {
                    // With no request at all, the result titled GET_CERTIFICATE_0 is still in
                    // place and is reported as INCOMPLETE.
                    testGetCertificate0Only.UpdateTestResult(TestResult.INCOMPLETE);
                    testGetCertificate0Only.UpdateTestDesc("Get_Certificate sequence was not initiated.");
                    testobj.AddTest(testGetCertificate0Only);
                }

            }
            else
            {

                // Reached when no power transfer phase was found in the capture.
                testPowerTranf.UpdateTestResult(TestResult.INCOMPLETE);
                testPowerTranf.UpdateTestDesc("BSUT could not enter into Power Trasfer phase..");
                testobj.AddTest(testPowerTranf);
            }

            return retval;

        }

        /// <summary>
        /// Expects one transmitter AdditionalQIPacket, passing 3 as the count argument; the texts
        /// guide the operator while waiting.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MsgsList = new List<StatusMessageElement>();

            StatusMessageElement status = new StatusMessageElement(MsgType.Transmitter, false, 1, MsgDecodedEnum.AdditionalQIPacket);
            status.strReceivedExpData = "Tester established Communication with BSUT.";
            status.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            MsgsList.Add(status);
            return new StatusMessage(MsgsList, 3);
        }
        /// <summary>
        /// Any mismatch marks the result incomplete, not failed, even over a PASS unless the
        /// result is FAIL. A missing element gives null,
        /// which is never equal to the expected value, so it is treated as a mismatch.
        /// </summary>
        public void validateGetCertElements(AuthMsg msgGetCert, QITestResult testRes)
        {
            //5.3.1.2.2 Request Certificate
            //a.Confirm that Slot Number is 0x00
            //b.Confirm that Offset70 is 0x00
            //c.Confirm that Offset98 is 0x00
            //d.Confirm that Length98 is 0x00
            //e.Confirm that Length70 is 0x10

            QIMsgElement msgSlot, msgOffset70, msgOffset98, msgLength70, msgLength98;
            // The fields come from the request's msgElements, not its QiMsgs; each lookup may
            // return null.
            msgSlot = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Slot_Number);
            msgOffset70 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Offset70);
            msgOffset98 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Offset98);
            msgLength70 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Length70);
            msgLength98 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Length98);
            // The five checks are independent, so each mismatched field adds its own description.
            if (msgSlot?.ParamValue != 0)
            {
                testRes.UpdateTestDesc("Slot number was not updated as 0 Get_Certificate");
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.INCOMPLETE;
            }
            if (msgOffset70?.ParamValue != 0)
            {
                testRes.UpdateTestDesc("Offset70 was not updated as 0 in Get_Certificate");
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.INCOMPLETE;
            }
            if (msgOffset98?.ParamValue != 0)
            {
                testRes.UpdateTestDesc("Offset98 was not updated as 0 in Get_Certificate");
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.INCOMPLETE;
            }
            if (msgLength98?.ParamValue != 0)
            {
                testRes.UpdateTestDesc("Length98 was not updated as 0");
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.INCOMPLETE;
            }
            if (msgLength70?.ParamValue != 16)
            {
                testRes.UpdateTestDesc("Length70 was not updated as 16");
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.INCOMPLETE;
            }

        }

    }
}
