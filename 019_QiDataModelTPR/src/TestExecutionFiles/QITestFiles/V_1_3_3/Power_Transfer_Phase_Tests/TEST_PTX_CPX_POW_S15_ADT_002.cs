/*
 * Runs and grades a compliance test case. The test captures a power transfer session with
 * authentication and checks, for each GET_CERTIFICATE request, that an ADT packet in its
 * certificate chain matches byte for byte the answer to a later inbound PTX_ADT packet.
 * ExecuteTestcase selects the medium coil, drives the session, stores the captured messages and
 * stops the service, and ValidateTest passes the first stored session to ValidateSubTest.
 * ValidateSubTest walks requests by index, checks each request's fields with
 * validateGetCertElements, and uses CheckADT_ODDEVEN to recognise ADT packets when pairing and
 * comparing them. Outcomes go onto the case's result object as sub-results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using LordeLix;
using AppFrameWork;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Follows the same capture flow as TEST_PTX_CPX_POW_S15_ADT_001 but grades byte equality of
    /// ADT packets rather than their types, and needs at least five GET_CERTIFICATE requests.
    /// </summary>
    class TEST_PTX_CPX_POW_S15_ADT_002 : TCExecutionAbstract
    {
        #region Properties


        #endregion

     



        #region Public Methods

        public override bool ExecuteTestcase()
        {
            bool retval = false;
            // The service is started before the selection check and stopped after it, so both
            // happen even for an unselected case.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Selects the medium coil with tuning off before starting case 39; the interaction
                // and wait steps match those of case 38 in ADT_001.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.MEDIUM, bTune: false);
                ObjComm.StartTestCase_V_1_3(39, coilType: CoilType.MEDIUM, ID: SectionID.EPP, bUserResponse: true, bLogAPIHistory: true);
                ObjComm.Pol_UserInteractions(expectedmsgs: TestAction.RESTART_POWER_TRANSFER, bMsgIn: true, bWaitOnNFC: false);
                ObjComm.Pol_UserInteractions(TestAction.ESTABLISH_PRM_COIL, CoilType.MEDIUM, true, false);
                ObjComm.waitforvalidMsgs(30,
                                        ObjComm.QITimingParameters._5_MinutesDelay,
                                        ObjComm.iFWmsupdateCount,
                                        AddStatusMsgs());
                // Only the first entry of this list is read by ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Colgate, CoilType.MEDIUM));
            }
            // Stops the service once any capture has been stored, whether or not the case was
            // selected.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retval;
        }

        public override bool ValidateTest()
        {
            bool retval = false;
            // Only the first captured session is graded; with none captured, a user stop keeps its
            // own result and anything else becomes not evaluated.
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.STOPPED_BY_USER)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_PROCEDURE_NOT_EVALUATED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retval;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            QITestResult TestpowerPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", 1);
            QITestResult Test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate GET_CERTIFICATE", 2);
            QITestResult Test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate logged ADT Header and data content", 3);
            AuthenticationHelper authenticationHelper = new AuthenticationHelper();
            // When the power transfer phase is missing, only the power phase sub-result is
            // attached and nothing else is checked.
            QIPhaseControl objectphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);

            if (objectphase != null)
            {
                int i = 0;
                AuthMsg authMsgCertchain=null;               
                // Loops over GET_CERTIFICATE requests by index until the lookup given Test1
                // returns null; the repeat lookup below gets a scratch result that is never
                // attached.
                while (ObjComm.objhelper.ValidateAuthExpectedMsgs(Test1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, i) != null)
                {
                    QITestResult resgetCert = new QITestResult("", 2);
                    // In this method authMsgCertchain holds the GET_CERTIFICATE request, and
                    // authMsgGetCert, fetched next, holds the CERTIFICATE_CHAIN with the same
                    // index.
                    authMsgCertchain = ObjComm.objhelper.ValidateAuthExpectedMsgs(resgetCert, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, i);
                    // The chain is looked up before the element checks, so its PASS cannot hide a
                    // field mismatch.
                    AuthMsg authMsgGetCert = ObjComm.objhelper.ValidateAuthExpectedMsgs(Test1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE_CHAIN, i);
                    if (authMsgCertchain != null)
                    {
                        //validating GetCert Elements                      
                        validateGetCertElements(authMsgCertchain, Test1);
                    }
                    // A passing request check is dropped; only a failed or not evaluated one is
                    // attached with its descriptions.
                    if (Test1.TestResult == TestResult.FAIL
                                || Test1.TestResult == TestResult.TEST_PROCEDURE_NOT_EVALUATED)
                        testobj.AddTest(Test1, true);
                    // The next result is named from i before its increment, so the one used for
                    // the second request ends in GET_CERTIFICATE_0.
                    Test1 = new QITestResult(string.Format("{0} : Validate GET_CERTIFICATE_{1}", testCase.TestDetailsfromSpecVersion._testID, i), 2);
                    // After the loop, i is the number of requests found, which the check below
                    // needs to be at least five.
                    i++;
                    bool ADTflag = false;
                    QIMsg tempADTmsg = null;
                    // Tempflag records that an outbound ADT packet has been seen earlier in this
                    // chain, and tempADTmsg keeps the latest one; that packet is the one compared
                    // with the response.
                    bool Tempflag = false;
                    // A null chain skips the scan, so that request adds nothing to Test2.
                    for (int j = 0; j < authMsgGetCert?.QiMsgs.Count; j++)
                    {
                        if (CheckADT_ODDEVEN(authMsgGetCert.QiMsgs[j]) && authMsgGetCert.QiMsgs[j].msgCategory == MsgCategory.Outbound)
                        {
                            tempADTmsg = authMsgGetCert.QiMsgs[j];
                            Tempflag = true;
                        }
                        
                       // Each inbound PTX_ADT packet is a comparison point; one that arrives
                       // before any outbound ADT packet in the chain fails Test2.
                       if (authMsgGetCert.QiMsgs[j].msgType == MsgType.PTX_ADT &&
                        authMsgGetCert.QiMsgs[j].msgCategory == MsgCategory.Inbound)
                        
                        {
                            if (Tempflag)
                            {
                                QIMsgElement isSupported = ObjComm.objhelper.GetQIdecodedElement(authMsgGetCert.QiMsgs[j].iMsgElements, MsgDecodedEnum.Power_TX_Supports_ADT);
                                // The comparison runs only when the decoded Power_TX_Supports_ADT
                                // element is 0; any other value, or a missing element, makes this
                                // packet add nothing.
                                if (isSupported?.ParamValue == 0)
                                {
                                    ADTflag = true;
                                    // Fetches the message that answers this PTX_ADT packet, looked
                                    // up with Request_Authentication; a null or non-ADT answer
                                    // fails Test2.
                                    QIMsg AltADTmsg = ObjComm.objhelper.GetQImessageResponse(authMsgGetCert.QiMsgs, authMsgGetCert.QiMsgs[j], MsgDecodedEnum.Request_Authentication);
                                    if (CheckADT_ODDEVEN(AltADTmsg))
                                    {
                                        // Unequal byte counts fail Test2, and the scan moves on to
                                        // the next PTX_ADT packet in the chain; equal counts are
                                        // compared position by position.
                                        if (tempADTmsg.PktByteList.Count == AltADTmsg.PktByteList.Count)
                                        {
                                            for (int k = 0; k < tempADTmsg.PktByteList.Count; k++)
                                            {
                                                // A mismatch keeps the result failed, and later
                                                // matching bytes do not turn it back to pass; the
                                                // mismatch description stays recorded.
                                                if (tempADTmsg.PktByteList[k] == AltADTmsg.PktByteList[k])
                                                {
                                                    Test2.UpdateTestResult(TestResult.PASS);
                                                }
                                                else
                                                {
                                                    Test2.UpdateTestResult(TestResult.FAIL);
                                                    Test2.UpdateTestDesc(string.Format("Byte {0} mismatches between logged ADT packets at {1} and {2}", k, tempADTmsg.dStartTime.FormatTime(Units.Offset), AltADTmsg.dStartTime.FormatTime(Units.Offset)));
                                                }
                                            }
                                            // i was incremented before this point, so only the
                                            // first five requests add the identical line: with i
                                            // at 6, the line is skipped even when every byte
                                            // matches.
                                            if (i <= 5 && Test2.TestResult == TestResult.PASS)
                                                Test2.UpdateTestDesc("Logged ADT packets at " + tempADTmsg.dStartTime.FormatTime(Units.Offset) + " and " + AltADTmsg.dStartTime.FormatTime(Units.Offset) + " are identical.");
                                            // After one length-matched comparison the scan of this
                                            // chain stops, so each chain yields at most one byte
                                            // comparison.
                                            break;
                                        }
                                        else
                                        {
                                            Test2.UpdateTestResult(TestResult.FAIL);
                                            Test2.UpdateTestDesc("Number of bytes between logged ADT packets are not matching in Certificate chain.");
                                        }
                                    }
                                    else
                                    {
                                        Test2.UpdateTestResult(TestResult.FAIL);
                                        Test2.UpdateTestDesc("ADT response not found for DSR[NAK] packet.");
                                    }
                                }
                            }
                            else
                            {
                                Test2.UpdateTestResult(TestResult.FAIL);
                                Test2.UpdateTestDesc("ADT was not found before DSR[NAK] packet.");
                            }
                        }
                    }
                }
                // Test2 is attached once after all requests, even when no comparison or failure
                // touched it in any chain.
                testobj.AddTest(Test2, true);

                // Example: four requests leave i at 4, so the last fresh Test1, named
                // GET_CERTIFICATE_3, is marked not evaluated and attached.
                if (i < 5)
                {
                    Test1.UpdateTestResult(TestResult.TEST_PROCEDURE_NOT_EVALUATED);
                    Test1.UpdateTestDesc("Minimum 5 DSR Nak required to perform validation, Please Re-run te test case.");
                    testobj.AddTest(Test1, true);
                }
            }
            else
            {
                TestpowerPhase.UpdateTestResult(TestResult.TEST_PROCEDURE_NOT_EVALUATED);
                TestpowerPhase.UpdateTestDesc("BSUT could not enter into Power Trasfer phase..");
                testobj.AddTest(TestpowerPhase, true);
            }


            return retval;
        }
        /// <summary>
        /// Builds the wait condition for ExecuteTestcase: one inbound Request_Authentication
        /// element with its received and not-received texts, and 3 passed to StatusMessage as is.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // message elements
            List<StatusMessageElement> lstMsgs = new List<StatusMessageElement>();
            StatusMessageElement AckAuth = new StatusMessageElement(MsgType.Request_Authentication, false, (int)MsgCategory.Inbound, msgDecodedEnum: MsgDecodedEnum.Request_Authentication);
            AckAuth.strReceivedExpData = "Tester established Communication with BSUT.";
            AckAuth.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstMsgs.Add(AckAuth);
            return (new StatusMessage(lstMsgs, 3));
        }
        /// <summary>
        /// Checks the same GET_CERTIFICATE fields as ADT_001 (slot number, both offsets and
        /// Length98 at 0, Length70 at 16). Here elementMissing ensures that once a field
        /// mismatches, later matching fields no longer set PASS; every field still adds its
        /// description line.
        /// </summary>
        public void validateGetCertElements(AuthMsg msgGetCert, QITestResult testRes)
        {       

            QIMsgElement slotNum = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.GET_CERTIFICATE_Slot_Number);
            QIMsgElement Offset70 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.GET_CERTIFICATE_Send_Offset70);
            QIMsgElement Offset98 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.GET_CERTIFICATE_Send_Offset98);
            QIMsgElement Length70 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.GET_CERTIFICATE_Send_Length70);
            QIMsgElement Length98 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.GET_CERTIFICATE_Send_Length98);
            // Set by a mismatch in any of the first four checks; Length70 comes last, so its
            // mismatch does not need to set it.
            bool elementMissing = false;

            if (slotNum?.ParamValue == 0)
            {
                testRes.UpdateTestDesc("Slot number was updated as 0 Get_Certificate");
                // A matching slot number sets PASS outright, replacing whatever the request lookup
                // left on testRes.
                testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc("Slot number was not updated as 0 Get_Certificate");
                // A missing element compares as null, which is unequal to 0, so it lands here; the
                // property is written directly and an existing FAIL is left in place.
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.TEST_PROCEDURE_NOT_EVALUATED;
                elementMissing = true;
            }

            if (Offset70?.ParamValue == 0)
            {
                testRes.UpdateTestDesc("Offset70 field was updated as 0 in Get_Certificate");
                // Example: slot 2 sets not evaluated and the flag, so Offset70 at 0 adds only its
                // description and the result stays not evaluated.
                if (!elementMissing)
                    testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc("Offset70 was not updated as 0 in Get_Certificate");
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.TEST_PROCEDURE_NOT_EVALUATED;
                elementMissing = true;
            }

            if (Offset98?.ParamValue == 0)
            {
                testRes.UpdateTestDesc("Offset98 field was updated as 0 in Get_Certificate");
                if (!elementMissing)
                    testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc("Offset98 was not updated as 0 in Get_Certificate");
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.TEST_PROCEDURE_NOT_EVALUATED;
                elementMissing = true;
            }

            if (Length98?.ParamValue == 0)
            {
                testRes.UpdateTestDesc("Length98 field was updated as 0");
                if (!elementMissing)
                    testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc("Length98 was not updated as 0");
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.TEST_PROCEDURE_NOT_EVALUATED;
                elementMissing = true;
            }

            if (Length70?.ParamValue == 16)
            {
                testRes.UpdateTestDesc("Length70 field was updated as 16");
                if (!elementMissing)
                    testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc("Length70 was not updated as 16");
                // Like the other mismatches, this leaves FAIL alone and otherwise sets not
                // evaluated directly.
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.TEST_PROCEDURE_NOT_EVALUATED;
            }
        }

        /// <summary>
        /// True when the message is one of the fourteen ADT even or odd types numbered 1 to 7,
        /// whatever its direction; a null message gives false because each lifted comparison with
        /// null is unequal.
        /// </summary>
        public bool CheckADT_ODDEVEN(QIMsg msg)
        {           
            bool ADT = false;
            if (msg?.msgType == MsgType.ADT_Even_1 ||
                msg?.msgType == MsgType.ADT_Odd_1 ||
                msg?.msgType == MsgType.ADT_Even_2 ||
                msg?.msgType == MsgType.ADT_Odd_2 ||
                msg?.msgType == MsgType.ADT_Even_3 ||
                msg?.msgType == MsgType.ADT_Odd_3 ||
                msg?.msgType == MsgType.ADT_Even_4 ||
                msg?.msgType == MsgType.ADT_Odd_4 ||
                msg?.msgType == MsgType.ADT_Even_5 ||
                msg?.msgType == MsgType.ADT_Odd_5 ||
                msg?.msgType == MsgType.ADT_Even_6 ||
                msg?.msgType == MsgType.ADT_Odd_6 ||
                msg?.msgType == MsgType.ADT_Even_7 ||
                msg?.msgType == MsgType.ADT_Odd_7)
            {
                ADT = true;
            }
                          
            return ADT;
        }
        /* Abstract Methods */
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Performs no check and always reports false; PreExecutionCheck above is empty.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }

        #endregion




    }
}
