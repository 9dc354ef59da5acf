/*
 * Runs and judges a test that captures a session on a CL17 coil, then checks that the BSUT reaches
 * the power transfer phase and answers GET_CERTIFICATE requests over several chain numbers.
 * ExecuteTestcase starts the service, selects the coil, starts the test case, prompts the user,
 * waits for messages and stores the capture as the first entry of qIvalidationhelpers.
 * ValidateTest hands that entry to ValidateSubTest, which walks GET_CERTIFICATE requests by chain
 * number. For each request, validateGetCertElements checks its decoded fields, and selected
 * messages from the matching response are passed to one of two parity checkers. Verdicts are
 * stored as child QITestResult objects on the test case's result object, not in the returned bool.
 */
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using QiDataModelTPR;
using QiDataResultsModel;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Uses testCase, ObjComm and qIvalidationhelpers, which are not declared here and so come from
    /// TCExecutionAbstract; ExecuteTestcase has to run before ValidateTest so there is a captured
    /// entry to validate.
    /// </summary>
    class TEST_PTX_CPX_POW_S15_OXE_001: TCExecutionAbstract
    {
        /// <summary>
        /// Only captures data and always returns false; the pass or fail verdict is produced later
        /// by ValidateTest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bResult = false;
            // Start_Service is paired with the Stop_Service call at the end, which runs whether or
            // not the test case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // An unselected test case adds nothing to qIvalidationhelpers, so ValidateTest takes
            // its else branch for it.
            if(testCase.TestResultObject.m_IsSelected)
            {
                // Selects CL17, the same coil that is passed to StartTestCase_V_1_3 and to the
                // coil-placed prompt below.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.CL17, false, true);
                ObjComm.StartTestCase_V_1_3(41, CoilType.CL17, SectionID.POW_S15, true, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);
                // The instructions prompt passes PRU0, while the coil-placed prompt on the next
                // line passes CL17.
                ObjComm.Pol_UserInteractions(TestAction.Pol_UserInteractions_Instructions, CoilType.PRU0, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Pol_UserInteractions_CoilPlaced, CoilType.CL17, true, true);
                // Waits for the capture using the StartupMessage expectation built by
                // AddStatusMsgs; Getupdatedmsgs on the next line reads whatever was gathered by
                // then.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only this one entry is added here, and ValidateTest reads it as index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.undefined, CoilType.CL17));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bResult;
        }

        /// <summary>
        /// Judges the first captured entry only and returns the bool from ValidateSubTest, which is
        /// always false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bResult = false;
            if(qIvalidationhelpers.Count>0)
            {
                bResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the result object's current TestResult back through UpdateTestResult
                // after ValidateSubTest has added its child results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if(testCase.TestResultObject.TestResult != TestResult.NA)
            {
                // Reached only when nothing was captured and the result is not already NA, so an
                // NA result is left as it is.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return bResult;
        }

        /// <summary>
        /// Builds three kinds of child result: ptxtest1 for phase entry, ptxtest2 for
        /// GET_CERTIFICATE checks and ptxtest3 for the parity of the collected stream messages; the
        /// returned bResult stays false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            QITestResult ptxtest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", 1);
            QITestResult ptxtest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate GET_CERTIFICATE", 2);
            QITestResult ptxtest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate PTx ADT data packets in Certificate_Chain 0", 3);

            AuthenticationHelper objAuthHelper = new AuthenticationHelper();
            // A null phase means the power transfer phase was not found, and then only the failed
            // ptxtest1 is added.
            QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0);
            if (qIPhaseControl != null)
            {
                // chainnumber is both the chain index passed to every lookup in the loop and the
                // count of completed loop passes.
                int chainnumber = 0;
                AuthMsg authMsg = null;
                // The loop runs while a GET_CERTIFICATE for the current chain number is found;
                // this probe also records its outcome on ptxtest2.
                while (ObjComm.objhelper.ValidateAuthExpectedMsgs(ptxtest2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE,chainnumber,true)!=null) 
                {
                    // Each pass renames ptxtest3 with the next chain index, for example chain 0
                    // gives "Certificate_Chain 1".
                    ptxtest3 = new QITestResult(string.Format("{0} : Validate PTx ADT data packets in Certificate_Chain {1}", testCase.TestDetailsfromSpecVersion._testID, (chainnumber + 1)), 3);
                    QITestResult certtest = new QITestResult("", 2);
                    // Fetches the same request again with a separate result object, so this
                    // lookup's own outcome is not recorded on ptxtest2 a second time.
                    authMsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(certtest, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, chainnumber,true);
                    if (authMsg != null)
                        validateGetCertElements(authMsg, ptxtest2);
                    // Looks up the CertificationResp_0 response for the same chain number,
                    // recording on ptxtest2; the result may be null.
                    AuthMsg Get_CertificateResp = ObjComm.objhelper.ValidateAuthExpectedMsgs(ptxtest2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CertificationResp_0,chainnumber,true);
                    // ptxtest2 is added only once it holds PASS or FAIL, so any other state is not
                    // reported for this chain.
                    if (ptxtest2.TestResult == TestResult.PASS || ptxtest2.TestResult == TestResult.FAIL)
                        testobj.AddTest(ptxtest2,true);
                    // Prepares ptxtest2 for the next request before chainnumber is incremented,
                    // for example after chain 0 it is named "GET_CERTIFICATE_1"; this is also the
                    // object the fewer-than-5 check reports on.
                    ptxtest2 = new QITestResult(string.Format("{0} : Validate GET_CERTIFICATE_{1}", testCase.TestDetailsfromSpecVersion._testID, (chainnumber + 1)), 2);
                    chainnumber++;
                    List<QIMsg> qIMsgsPTxSentPS7 = new List<QIMsg>();
                    // With a null response, the lifted comparison against a null Count is false,
                    // so the loop body never runs and the list stays empty.
                    for(int i=0;i< Get_CertificateResp?.QiMsgs.Count; i++)
                    {
                        // Keeps only the listed response message types, plus
                        // SystemAlertNotification when its category is PS.
                        if(Get_CertificateResp.QiMsgs[i].msgType == MsgType.EAPResponse_AUTHENTICATE ||
                            Get_CertificateResp.QiMsgs[i].msgType == MsgType.EAPResponse_CERTIFICATE || 
                            Get_CertificateResp.QiMsgs[i].msgType == MsgType.EAPResponse_DIGESTS ||
                            Get_CertificateResp.QiMsgs[i].msgType == MsgType.EAPResponse_PACKET_ERROR || 
                            Get_CertificateResp.QiMsgs[i].msgType == MsgType.EAPResponse_PRIVATE_KEY_OPERATION || 
                            Get_CertificateResp.QiMsgs[i].msgType == MsgType.EAPResponse_SECRET || 
                            Get_CertificateResp.QiMsgs[i].msgType == MsgType.EAPResponse_SECRET_ALTERNATIVE_LOCATION || 
                            Get_CertificateResp.QiMsgs[i].msgType == MsgType.EAPResponse_SERIAL_NUMBER||
                            Get_CertificateResp.QiMsgs[i].msgType == MsgType.EAPResponse_NotificationInstruction|| 
                            Get_CertificateResp.QiMsgs[i].msgType == MsgType.GetCertificateResp||
                            Get_CertificateResp.QiMsgs[i].msgType == MsgType.GetDigestsResp|| 
                            (Get_CertificateResp.QiMsgs[i].msgType == MsgType.SystemAlertNotification && Get_CertificateResp.QiMsgs[i].msgCategory == MsgCategory.PS))
                        {
                            qIMsgsPTxSentPS7.Add(Get_CertificateResp.QiMsgs[i]);

                        }
                    }
                    // Picks the parity checker from the first collected message: the listed types
                    // lead to ValidateEvenOddSeq, and any other collected type leads to
                    // ValidateOddEvenSeq.
                    if(qIMsgsPTxSentPS7.Count>0)
                    {
                        if ((qIMsgsPTxSentPS7[0].msgType == MsgType.EAPResponse_CERTIFICATE) || (qIMsgsPTxSentPS7[0].msgType == MsgType.EAPResponse_AUTHENTICATE) || (qIMsgsPTxSentPS7[0].msgType == MsgType.EAPResponse_DIGESTS)
                        || (qIMsgsPTxSentPS7[0].msgType == MsgType.EAPResponse_PACKET_ERROR) || (qIMsgsPTxSentPS7[0].msgType == MsgType.EAPResponse_SECRET) || (qIMsgsPTxSentPS7[0].msgType == MsgType.EAPResponse_SECRET_ALTERNATIVE_LOCATION)
                        || (qIMsgsPTxSentPS7[0].msgType == MsgType.EAPResponse_SERIAL_NUMBER)|| qIMsgsPTxSentPS7[0].msgType == MsgType.EAPResponse_NotificationInstruction 
                        || qIMsgsPTxSentPS7[0].msgType == MsgType.GetCertificateResp || qIMsgsPTxSentPS7[0].msgType == MsgType.GetDigestsResp
                        || (qIMsgsPTxSentPS7[0].msgType == MsgType.SystemAlertNotification && qIMsgsPTxSentPS7[0].msgCategory == MsgCategory.PS))
                            ValidateEvenOddSeq(qIMsgsPTxSentPS7, ptxtest3);
                        else
                            ValidateOddEvenSeq(qIMsgsPTxSentPS7, ptxtest3);
                    }
                    else
                    {
                        // An empty collection for this chain is reported as FAIL with a
                        // stream-not-initialized description.
                        ptxtest3.UpdateTestDesc("Power Transmitter Data transport stream is not initialized", -1);
                        ptxtest3.UpdateTestResult(TestResult.FAIL);
                    }
                    
                }
                // The success description is written only after the loop and only on PASS, so it
                // lands on the ptxtest3 of the last chain processed.
                if(ptxtest3.TestResult == TestResult.PASS)
                    ptxtest3.UpdateTestDesc("Logged ADT packets in Data transport streams are alternatingly in Even and Odd set", -1);
                // ptxtest3 is added only when at least one GET_CERTIFICATE was found.
                if(chainnumber>0)
                    testobj.AddTest(ptxtest3,true);
                // For example, three passes leave chainnumber at 3, so ptxtest2, by then named
                // "GET_CERTIFICATE_3", is marked FAIL and added; five or more passes add nothing
                // here.
                if (chainnumber < 5)
                {
                    ptxtest2.UpdateTestResult(TestResult.FAIL);
                    ptxtest2.UpdateTestDesc("Data transport stream opened less than 5 times", -1);
                    testobj.AddTest(ptxtest2, true);
                }
            }
            else
            {
                ptxtest1.UpdateTestResult(TestResult.FAIL);
                ptxtest1.UpdateTestDesc("BSUT could not enter into Power Trasfer phase..", -1);
                testobj.AddTest(ptxtest1, true);
            }
            return bResult;
        }

        /// <summary>
        /// Builds a single StartupMessage expectation, with texts for the received and
        /// not-yet-received cases, for waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement statusMsgElement = new StatusMessageElement(MsgType.StartupMessage, false, 1);
            statusMsgElement.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMsgElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsgElements.Add(statusMsgElement);
            return new StatusMessage(statusMsgElements,3);
        }

        /// <summary>
        /// Checks five decoded fields of one GET_CERTIFICATE: Slot_Number, Offset70, Offset98 and
        /// Length98 must be 0, and Length70 must be 32. Each check writes a result and description
        /// to the same testRes in that order.
        /// </summary>
        public void validateGetCertElements(AuthMsg msgGetCert, QITestResult testRes)
        {
            QIMsgElement offSet_1 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Slot_Number);
            QIMsgElement offSet_2 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Offset70);
            QIMsgElement offSet_3 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Offset98);
            QIMsgElement length_1 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Length70);
            QIMsgElement length_2 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Length98);
            // A field that GetQIdecodedElement does not return makes the condition false and is
            // reported as failed.
            if (offSet_1 != null ? offSet_1.ParamValue == 0 : false)
            {
                testRes.UpdateTestDesc("Slot number in Get_Certificate was updated as 0 ", -1);
                testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc("Slot number was not updated as 0 Get_Certificate", -1);
                testRes.UpdateTestResult(TestResult.FAIL);
            }
            if (offSet_2 != null ? offSet_2.ParamValue == 0 : false)
            {
                testRes.UpdateTestDesc("Offset70 field in Get_Certificate was updated as 0", -1);
                testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc("Offset70 was not updated as 0 in Get_Certificate", -1);
                testRes.UpdateTestResult(TestResult.FAIL);
            }
            if (offSet_3 != null ? offSet_3.ParamValue == 0 : false)
            {
                testRes.UpdateTestDesc("Offset98 field in Get_Certificate was updated as 0", -1);
                testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc("Offset98 was not updated as 0 in Get_Certificate", -1);
                testRes.UpdateTestResult(TestResult.FAIL);
            }
            if (length_2 != null ? length_2.ParamValue == 0 : false)
            {
                testRes.UpdateTestDesc("Length98 field in Get_Certificate was updated as 0", -1);
                testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc("Length98 was not updated as 0", -1);
                testRes.UpdateTestResult(TestResult.FAIL);
            }
            // Length70 is the only field compared with 32 instead of 0.
            if (length_1 != null ? length_1.ParamValue == 32 : false)
            {
                testRes.UpdateTestDesc("Length70 field in Get_Certificate was updated as 32", -1);
                testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc("Length70 was not updated as 32", -1);
                testRes.UpdateTestResult(TestResult.FAIL);
            }
        }

        /// <summary>
        /// Requires every even index to hold one of ADT_Even_1 to ADT_Even_7 and every odd index
        /// one of ADT_Odd_1 to ADT_Odd_7. For example, [Even_3, Odd_1, Even_2] sets PASS at each
        /// step, while [Even_1, Even_2] ends at index 1 with Warning. An empty list leaves testObj
        /// untouched.
        /// </summary>
        public void ValidateEvenOddSeq(List<QIMsg> msgList, QITestResult testObj)
        {
            for (int i = 0; i < msgList.Count; i++)
            {
                if (i % 2 == 0)
                {
                    if (msgList[i].msgType == MsgType.ADT_Even_1 || msgList[i].msgType == MsgType.ADT_Even_2
                        || msgList[i].msgType == MsgType.ADT_Even_3 || msgList[i].msgType == MsgType.ADT_Even_4
                        || msgList[i].msgType == MsgType.ADT_Even_5 || msgList[i].msgType == MsgType.ADT_Even_6
                        || msgList[i].msgType == MsgType.ADT_Even_7)
                        testObj.UpdateTestResult(TestResult.PASS);
                    else
                    {
                        // The first mismatch is reported as Warning with its start time, and the
                        // break stops any later position from overwriting it.
                        testObj.UpdateTestResult(TestResult.Warning);
                        testObj.UpdateTestDesc("ADT mismatch found in Even and Odd sequence, Observed at " + StaticHelpers.FormatTime(msgList[i].dStartTime, Units.SECONDS), -1);
                        break;
                    }
                }
                else
                {
                    if (msgList[i].msgType == MsgType.ADT_Odd_1 || msgList[i].msgType == MsgType.ADT_Odd_2
                        || msgList[i].msgType == MsgType.ADT_Odd_3 || msgList[i].msgType == MsgType.ADT_Odd_4
                        || msgList[i].msgType == MsgType.ADT_Odd_5 || msgList[i].msgType == MsgType.ADT_Odd_6
                        || msgList[i].msgType == MsgType.ADT_Odd_7)
                        testObj.UpdateTestResult(TestResult.PASS);
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Warning);
                        testObj.UpdateTestDesc("ADT mismatch found in Even and Odd sequence, Observed at " + StaticHelpers.FormatTime(msgList[i].dStartTime, Units.SECONDS), -1);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of ValidateEvenOddSeq that expects Odd types at even indices and Even types at
        /// odd indices; its mismatch description carries no timestamp.
        /// </summary>
        public void ValidateOddEvenSeq(List<QIMsg> msgList, QITestResult testObj)
        {
            for (int i = 0; i < msgList.Count; i++)
            {
                if (i % 2 == 0)
                {
                    if (msgList[i].msgType == MsgType.ADT_Odd_1 || msgList[i].msgType == MsgType.ADT_Odd_2
                        || msgList[i].msgType == MsgType.ADT_Odd_3 || msgList[i].msgType == MsgType.ADT_Odd_4
                        || msgList[i].msgType == MsgType.ADT_Odd_5 || msgList[i].msgType == MsgType.ADT_Odd_6
                        || msgList[i].msgType == MsgType.ADT_Odd_7)
                        testObj.UpdateTestResult(TestResult.PASS);
                    else
                    {
                        // As in the other checker, the first mismatch gives Warning and ends the
                        // scan.
                        testObj.UpdateTestResult(TestResult.Warning);
                        testObj.UpdateTestDesc("ADT mismatch found in Even Odd sequence", -1);
                        break;
                    }
                }
                else
                {
                    if (msgList[i].msgType == MsgType.ADT_Even_1 || msgList[i].msgType == MsgType.ADT_Even_2
                        || msgList[i].msgType == MsgType.ADT_Even_3 || msgList[i].msgType == MsgType.ADT_Even_4
                        || msgList[i].msgType == MsgType.ADT_Even_5 || msgList[i].msgType == MsgType.ADT_Even_6
                        || msgList[i].msgType == MsgType.ADT_Even_7)
                        testObj.UpdateTestResult(TestResult.PASS);
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Warning);
                        testObj.UpdateTestDesc("ADT mismatch found in Even Odd sequence", -1);
                        break;
                    }
                }
            }
        }
    }
}
