/*
 * Runs and grades a compliance test case. The test captures a power transfer session with
 * authentication, then checks the GET_CERTIFICATE requests and the ADT packets inside each
 * certificate chain. ExecuteTestcase drives the session and stores the captured messages as a
 * validation helper, and ValidateTest hands the first helper to ValidateSubTest. ValidateSubTest
 * walks the requests by index, checks each request's fields through validateGetCertElements, and
 * collects at most one ADT packet per chain for a type check. Sub-results are attached to the
 * case's result object, which carries the outcome; the returned flags stay false throughout.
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
    /// Captured sessions live in the inherited qIvalidationhelpers list, which ExecuteTestcase
    /// fills and ValidateTest reads, so execution has to run before validation for anything to be
    /// graded.
    /// </summary>
    public class TEST_PTX_CPX_POW_S15_ADT_001 : TCExecutionAbstract
    {
        #region Properties


        #endregion

     

        #region Public Methods

        public override bool ExecuteTestcase()
        {
            bool retval = false;
            // The service is started with the test ID before the selection check, so it starts
            // even for a case that is not selected.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected case captures nothing, so ValidateTest later finds the helper list
            // empty and marks the case not evaluated.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts case 38 on the medium coil in the EPP section, with the user response and
                // API history flags on; the two interaction calls then ask for a power transfer
                // restart and for the medium coil to be placed.
                ObjComm.StartTestCase_V_1_3(38, coilType: CoilType.MEDIUM, ID: SectionID.EPP, bUserResponse: true, bLogAPIHistory: true);
                ObjComm.Pol_UserInteractions(expectedmsgs: TestAction.RESTART_POWER_TRANSFER, bMsgIn: true, bWaitOnNFC: false);
                ObjComm.Pol_UserInteractions(TestAction.ESTABLISH_PRM_COIL, CoilType.MEDIUM, true, false);
                // Blocks until the inbound Request_Authentication named by AddStatusMsgs is seen
                // or the wait gives up, using 30, the five-minute timing value and the firmware
                // update count as passed; the decision is made inside waitforvalidMsgs.
                ObjComm.waitforvalidMsgs(30,
                                        ObjComm.QITimingParameters._5_MinutesDelay,
                                        ObjComm.iFWmsupdateCount,
                                        AddStatusMsgs());
                // Snapshots the messages captured so far together with the compliance subtest and
                // coil type; ValidateTest reads only the first entry of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Colgate, CoilType.MEDIUM));
            }
            return retval;
        }

        public override bool ValidateTest()
        {
            bool retval = false;
            // Only the first captured session is graded; with none captured the case becomes not
            // evaluated, except that a user stop keeps its own result and gets no description.
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies through UpdateTestResult the result that ValidateSubTest left on the
                // object.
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
            QITestResult Test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate PTx ADT data packets", 3);
            AuthenticationHelper authenticationHelper = new AuthenticationHelper();
            // Looks up the power transfer phase in the captured phase control; when it is null,
            // none of the certificate or ADT checks run and only the power phase sub-result is
            // attached.
            QIPhaseControl objectphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
           
            if (objectphase != null)
            {
                int i = 0;
                List<QIMsg> PtxAdtMsgList = new List<QIMsg>();
                bool CertfoundFlag = false;
                AuthMsg authMsgGetCert = null;
                // Walks the GET_CERTIFICATE requests by index i until the lookup returns null,
                // passing Test1 for the current request; the repeat lookup below gets a scratch
                // result that is never attached to testobj.
                while (ObjComm.objhelper.ValidateAuthExpectedMsgs(Test1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, i) != null)
                {
                    QITestResult resgetCert = new QITestResult("", 2);
                    authMsgGetCert = ObjComm.objhelper.ValidateAuthExpectedMsgs(resgetCert, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, i);
                    // The certificate chain is looked up with the same index as its request, which
                    // assumes requests and chains pair one to one. It is looked up before the
                    // element checks, so its PASS cannot hide a field mismatch.
                    AuthMsg authMsgCertchain = ObjComm.objhelper.ValidateAuthExpectedMsgs(Test1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE_CHAIN, i);
                    // The field checks run on the request fetched with the scratch result, and
                    // they write into Test1.
                    if (authMsgGetCert != null)
                    {
                        //validating GetCert Elements                      
                        validateGetCertElements(authMsgGetCert, Test1);
                    }
                    // Set as soon as one request exists; i then indexes the next request and,
                    // after the loop, equals the number of requests found.
                    CertfoundFlag = true;
                    i++;
                    // A null chain skips this scan. Because of the break, only the first matching
                    // packet of each chain is kept, so the five packets required below need at
                    // least five chains that each hold one.
                    for (int k = 0; k < authMsgCertchain?.QiMsgs.Count; k++)
                    {
                        if (authMsgCertchain.QiMsgs[k].msgType == (MsgType.ADT_Even_1) ||
                              authMsgCertchain.QiMsgs[k].msgType == (MsgType.ADT_Odd_1) ||
                              authMsgCertchain.QiMsgs[k].msgType == (MsgType.ADT_Even_2) ||
                              authMsgCertchain.QiMsgs[k].msgType == (MsgType.ADT_Odd_2) ||
                              authMsgCertchain.QiMsgs[k].msgType == (MsgType.ADT_Even_3) ||
                              authMsgCertchain.QiMsgs[k].msgType == (MsgType.ADT_Odd_3) ||
                              authMsgCertchain.QiMsgs[k].msgType == (MsgType.ADT_Even_4) ||
                              authMsgCertchain.QiMsgs[k].msgType == (MsgType.ADT_Odd_4) ||
                              authMsgCertchain.QiMsgs[k].msgType == (MsgType.ADT_Even_5) ||
                              authMsgCertchain.QiMsgs[k].msgType == (MsgType.ADT_Odd_5) ||
                              authMsgCertchain.QiMsgs[k].msgType == (MsgType.ADT_Even_6) ||
                              authMsgCertchain.QiMsgs[k].msgType == (MsgType.ADT_Odd_6) ||
                              authMsgCertchain.QiMsgs[k].msgType == (MsgType.ADT_Even_7) ||
                              (authMsgCertchain.QiMsgs[k].msgType == (MsgType.ADT_Odd_7) && authMsgCertchain.QiMsgs[k].msgCategory == (MsgCategory.Outbound)))
                        {
                            PtxAdtMsgList.Add(authMsgCertchain.QiMsgs[k]);
                            break;
                        }
                    }
                    // A passing request check is dropped here; only a not evaluated or failed one
                    // is attached, with its descriptions.
                    if (( Test1.TestResult == TestResult.TEST_PROCEDURE_NOT_EVALUATED
                        || Test1.TestResult == TestResult.FAIL ))
                        testobj.AddTest(Test1, true);
                    // Fresh result for the next request, named from i after its increment: after
                    // the first request i is 1, so the next result ends in GET_CERTIFICATE_2.
                    Test1 = new QITestResult(string.Format("{0} : Validate GET_CERTIFICATE_{1}", testCase.TestDetailsfromSpecVersion._testID, i + 1), 2);
                    if (QIHelper.QIAppmode == QIAppMode.COMPRESSORTPR)
                        Test1 = new QITestResult(string.Format("{0} : Validate GET_CERTIFICATE_{1}", testCase.TestDetailsfromSpecVersion._testID, i + 1), 2);
                }
                // With no request found, the ADT check is never reported, and Test1 is marked not
                // evaluated instead.
                if (CertfoundFlag)
                {
                    // Fewer than five collected packets, for example four chains that each yielded
                    // one, leaves the ADT check not evaluated rather than failed.
                    if (PtxAdtMsgList.Count >= 5)
                    {
                        // Odd ADT types can be collected above but take the FAIL branch here; only
                        // the seven even types reach PASS.
                        for (int m = 0; m < PtxAdtMsgList.Count; m++)
                        {
                            // Any packet of a wrong type fails the test, while every packet adds
                            // its own description line.
                            if (PtxAdtMsgList[m].msgType == (MsgType.ADT_Even_1) ||
                                PtxAdtMsgList[m].msgType == (MsgType.ADT_Even_2) ||
                                PtxAdtMsgList[m].msgType == (MsgType.ADT_Even_3) ||
                                PtxAdtMsgList[m].msgType == (MsgType.ADT_Even_4) ||
                                PtxAdtMsgList[m].msgType == (MsgType.ADT_Even_5) ||
                                PtxAdtMsgList[m].msgType == (MsgType.ADT_Even_6) ||
                                PtxAdtMsgList[m].msgType == (MsgType.ADT_Even_7))
                            {
                                Test2.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                Test2.UpdateTestResult(TestResult.FAIL);
                            }
                                
                            // Each line names the packet type and its start time formatted as an
                            // offset, in collection order, which is chain order.
                            Test2.UpdateTestDesc(string.Format("{0} was found after ADC/auth packet at {1}"
                                                                    , PtxAdtMsgList[m].msgType
                                                                    , PtxAdtMsgList[m].dStartTime.FormatTime(Units.Offset)));
                        }
                        // The count equals the number of chains that yielded a packet, since each
                        // chain contributes at most one.
                        Test2.UpdateTestDesc(string.Format("Total number of ADT packets logged and validated from Certificate_Chain is: {0}", PtxAdtMsgList.Count));
                        testobj.AddTest(Test2, true);
                    }
                    else
                    {
                        Test2.UpdateTestResult(TestResult.TEST_PROCEDURE_NOT_EVALUATED);
                        Test2.UpdateTestDesc("TPR cannot log 5 Power Transmitter ADT data packets");
                        testobj.AddTest(Test2, true);
                    }

                }
                else
                {
                    Test1.UpdateTestResult(TestResult.TEST_PROCEDURE_NOT_EVALUATED);
                    Test1.UpdateTestDesc("Get_Certificate sequence was not initiated."); ;
                    testobj.AddTest(Test1, true);
                }

            }
            else
            {
                // Reached only when the power transfer phase was not found in the capture.
                TestpowerPhase.UpdateTestResult(TestResult.TEST_PROCEDURE_NOT_EVALUATED);
                TestpowerPhase.UpdateTestDesc("BSUT could not enter into Power Trasfer phase..");
                testobj.AddTest(TestpowerPhase, true);
            }

            return retval;
        }

        /// <summary>
        /// Builds the wait condition for ExecuteTestcase: a single inbound Request_Authentication
        /// element, with the texts shown when it has or has not been received; the 3 is passed to
        /// StatusMessage as is.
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
        /// Checks the GET_CERTIFICATE fields: slot number, both offsets and Length98 must be 0 and
        /// Length70 must be 16. Any mismatch sets the result to not evaluated, even over a PASS,
        /// unless it is already FAIL, and later matches keep it; all five add a description line.
        /// A missing element counts as a mismatch.
        /// </summary>
        public void validateGetCertElements(AuthMsg msgGetCert, QITestResult testRes)
        {
          

            QIMsgElement slotNum = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.GET_CERTIFICATE_Slot_Number);
            QIMsgElement Offset70 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.GET_CERTIFICATE_Send_Offset70);
            QIMsgElement Offset98 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.GET_CERTIFICATE_Send_Offset98);
            QIMsgElement Length70 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.GET_CERTIFICATE_Send_Length70);
            QIMsgElement Length98 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.GET_CERTIFICATE_Send_Length98);

            if (slotNum?.ParamValue == 0)
            {
                testRes.UpdateTestDesc("Slot number was updated as 0 Get_Certificate");
                // The first match sets PASS outright, replacing whatever the request lookup left
                // on testRes, so each call starts from this field's outcome.
                testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc("Slot number was not updated as 0 Get_Certificate");
                // A mismatch writes the property directly instead of calling UpdateTestResult, and
                // leaves an existing FAIL untouched.
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.TEST_PROCEDURE_NOT_EVALUATED;
            }

            if (Offset70?.ParamValue == 0)
            {
                testRes.UpdateTestDesc("Offset70 field was updated as 0 in Get_Certificate");
                // Example: slot 0 gives PASS and Offset70 0 keeps it; had the slot been 1, the
                // result would be not evaluated and this line passes not evaluated again.
                testRes.UpdateTestResult(testRes.TestResult == TestResult.PASS ? TestResult.PASS : TestResult.TEST_PROCEDURE_NOT_EVALUATED);
            }
            else
            {
                testRes.UpdateTestDesc("Offset70 was not updated as 0 in Get_Certificate");
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.TEST_PROCEDURE_NOT_EVALUATED;
            }

            if (Offset98?.ParamValue == 0)
            {
                testRes.UpdateTestDesc("Offset98 field was updated as 0 in Get_Certificate");
                testRes.UpdateTestResult(testRes.TestResult == TestResult.PASS ? TestResult.PASS : TestResult.TEST_PROCEDURE_NOT_EVALUATED);
            }
            else
            {
                testRes.UpdateTestDesc("Offset98 was not updated as 0 in Get_Certificate");
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.TEST_PROCEDURE_NOT_EVALUATED;
            }

            if (Length98?.ParamValue == 0)
            {
                testRes.UpdateTestDesc("Length98 field was updated as 0");
                testRes.UpdateTestResult(testRes.TestResult == TestResult.PASS ? TestResult.PASS : TestResult.TEST_PROCEDURE_NOT_EVALUATED);
            }
            else
            {
                testRes.UpdateTestDesc("Length98 was not updated as 0");
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.TEST_PROCEDURE_NOT_EVALUATED;
            }

            // Length70 is the only field expected to be 16; a null element compares unequal and
            // lands in the mismatch branch like the others.
            if (Length70?.ParamValue == 16)
            {
                testRes.UpdateTestDesc("Length70 field was updated as 16");
                testRes.UpdateTestResult(testRes.TestResult == TestResult.PASS ? TestResult.PASS : TestResult.TEST_PROCEDURE_NOT_EVALUATED);
            }
            else
            {
                testRes.UpdateTestDesc("Length70 was not updated as 16");
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.TEST_PROCEDURE_NOT_EVALUATED;
            }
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
