/*
 * Runs one compliance test against the tester and then grades the captured traffic.
 * ExecuteTestcase starts the service, asks the tester to start test 21 with two extra bytes
 * appended to a Specific_Request, prompts the user, waits for messages and stores what was
 * captured as a QIvalidationhelper. ValidateTest then grades the first stored helper and adds up
 * to three sub-results to the test's result object: the phase, the inserted request and that
 * request's response. ExecuteTestcase has to run before ValidateTest; otherwise the helper list is
 * empty and the whole case is marked FAIL.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    using System;
    using System.Collections.Generic;
    using AppFrameWork;
    using QiDataResultsModel;

    /// <summary>
    /// A caller must set testCase before either method runs, because both methods read
    /// testCase.TestId and testCase.TestResultObject without a null check.
    /// </summary>
    class TD_8_3_21_TEST_PTX_CPX_NEG_S08_REP_001 : iTestCase
    {
        /// <summary>
        /// Test case details
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }


        /// <summary>
        /// Communication object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Communication Interface
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }



        /// <summary>
        /// Test Object
        /// </summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Contains help for messages exchanged for step in a Test Case 
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_3_21_TEST_PTX_CPX_NEG_S08_REP_001()
        {
            // The communication object comes from QI_TesterCommCfg's factory method, and the
            // public ObjComm setter can replace it later.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // The list starts empty. ExecuteTestcase adds one helper per selected run, and
            // ValidateTest grades only index 0, which is the first captured run.
            _qivalidation = new List<QIvalidationhelper>();
        }




        /// <summary>
        /// Executes the Test Case 
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool ishandled = false;
            // Start_Service runs before the selection check and Stop_Service runs after it, so the
            // service is started and stopped even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> sendOptionalQESpecificRequests = new List<byte>();

                // The request begins with the bytes EnumDecodeV_1_3 returns for SpecificRequest.
                // This assignment replaces the empty list created on the line above.
                sendOptionalQESpecificRequests = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SpecificRequest);
                // The two bytes appended here, 0x05 and 62, match what ValidateTest later expects
                // on the inserted request: a StopCharging_RepingTime element of 5 and a
                // QuestionIdentifier element of 62.
                sendOptionalQESpecificRequests.Add(0x05);
                sendOptionalQESpecificRequests.Add(62);
                // Starts test 21 on the primary coil in the power-transmitter section and passes
                // the extended request bytes along with it.
                ObjComm.StartTestCase_V_1_3(21, CoilType.PrimaryCoil, SectionID.PowerTransmitter, false, true, sendOptionalQESpecificRequests);
                ObjComm.Pol_UserInteractions(TestAction.MouseClick, CoilType.SecondaryCoil, true);
                bool state = true;
                ObjComm.Pol_UserInteractions(TestAction.Alert, state: state);

                // Waits for the messages described by AddStatusMsgs, passing 10, 180 and the
                // current iFWmsupdateCount. The messages captured by then are read by
                // Getupdatedmsgs on the next line.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // This is the only place a helper is added. A case that is not selected therefore
                // leaves the list empty, and ValidateTest fails it.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A, CoilType.PrimaryCoil));


            }
            ObjComm.Stop_Service(testCase.TestId);
            return ishandled;
        }



        /// <summary>
        /// Validates the Test Case
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool isvalidated = false;


            // An empty list means nothing was captured, so the case fails with a setup message and
            // no packet checks run.
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload adds its sub-results to TestResultObject. The next line then
                // re-applies that object's own TestResult through UpdateTestResult.
                isvalidated = this.ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return isvalidated;
        }

        /// <summary>
        /// Validates the message received with required criteria 
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isvalidated = false;

            try
            {
                // The three sub-results are tagged as groups 1, 2 and 3. Which of them get added
                // to qITest depends on how far the checks below get.
                QITestResult qITestPhase = new QITestResult("TD_8_3_21 : Verify Negotiation Phase", Convert.ToInt32(GroupID.Group1));
                QiDataResultsModel.QITestResult qiQESR = new QITestResult("TD_8_3_21 : Verify inserted SRQ/rep packet", Convert.ToInt32(GroupID.Group2));
                QiDataResultsModel.QITestResult qiESRQ = new QITestResult("TD_8_3_21 : Verify the Response of SRQ/rep packet", Convert.ToInt32(GroupID.Group3));
                // Looks for a Digital_Ping phase that holds a Specific_Request whose
                // QuestionIdentifier decodes to 62. If it returns null, only the phase sub-result
                // is recorded, as FAIL.
                QIPhaseControl qiphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Digital_Ping, MsgType.Specific_Request, Convert.ToDouble(62), MsgDecodedEnum.QuestionIdentifier, false);

                if (qiphase != null)
                {
                    qITestPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestPhase);
                    QIMsg specficReq = null;
                    // Within that phase, finds the Specific_Request whose StopCharging_RepingTime
                    // decodes to 2. The inserted request is expected as the packet directly after
                    // it.
                    QIMsg ChkPkt = ObjComm.objhelper.GetExpectedQIMessage(qiphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.StopCharging_RepingTime, 2);
                    if (ChkPkt != null)
                    {

                        // Takes the message immediately after ChkPkt. The request passes only if
                        // that message is a Specific_Request with StopCharging_RepingTime 5 and
                        // QuestionIdentifier 62. A following message of any other type fails, and
                        // the description names that type.
                        QIMsg impQImsg = ObjComm.objhelper.GetImmediateQImsg(qiphase.qIMsgs, ChkPkt, true, MsgDecodedEnum.StopCharging_RepingTime);
                        if (impQImsg != null && impQImsg.msgType == MsgType.Specific_Request)
                        {
                            QIMsgElement nextrepingtime = ObjComm.objhelper.GetQIdecodedElement(impQImsg.iMsgElements, MsgDecodedEnum.StopCharging_RepingTime);
                            if (nextrepingtime.DecodedVal == 5)
                            {
                                // specficReq is assigned only on this path. It decides below
                                // whether the response check runs at all.
                                specficReq = impQImsg;
                                QIMsgElement srqrepingval = ObjComm.objhelper.GetQIdecodedElement(specficReq.iMsgElements, MsgDecodedEnum.QuestionIdentifier);
                                // A QuestionIdentifier other than 62 fails the sub-result, but the
                                // packet is still accepted as the request whose response is
                                // checked.
                                if (srqrepingval.DecodedVal == 62)
                                {
                                    qiQESR.UpdateTestResult(TestResult.PASS);
                                    qiQESR.UpdateTestDesc("Tester sent SRQ/rep reping value is " + srqrepingval.DecodedVal.ToString() + " observed at " + StaticHelpers.FormatTime(specficReq.dStartTime));

                                }
                                else
                                {
                                    qiQESR.UpdateTestResult(TestResult.FAIL);
                                    qiQESR.UpdateTestDesc("Tester unable to set SRQ/rep reping value as 62 ," + "at " + StaticHelpers.FormatTime(specficReq.dStartTime));

                                }
                                // Index and timing are mapped for both outcomes of the value
                                // check. A second description is then added after the first.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qiQESR, specficReq.GlobalPktIndex, specficReq.dStartTime, specficReq.dStopTime);
                                qiQESR.UpdateTestDesc("SRQ/rep is sent next immediate to SRQ/rpr packet");
                            }
                            else
                            {
                                qiQESR.UpdateTestResult(TestResult.FAIL);
                                qiQESR.UpdateTestDesc("SRQ/rep is not sent next immediate to SRQ/rpr packet");

                            }

                        }
                        else
                        {
                            qiQESR.UpdateTestResult(TestResult.FAIL);
                            qiQESR.UpdateTestDesc(impQImsg != null ? "Tester sent " + impQImsg.msgType + " as next immediate to SRQ/rpr packet" : "Tester sent no packet next immediate to SRQ/rpr packet");

                        }

                        qITest.AddTest(qiQESR);


                        // When no request was accepted, the response sub-result fails without any
                        // search for a response.
                        if (specficReq != null)
                        {

                            // The response is searched for in the whole captured message list, not
                            // only in the matched phase.
                            QIMsg Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, specficReq, MsgDecodedEnum.Response);

                            if (Response != null)
                            {
                                // ACK passes; NAK, a received-power packet or an invalid-CRC
                                // packet is marked ReviewRequired. Any other type leaves the
                                // result as constructed but still adds the description and timing.
                                if (Response.msgType == MsgType.ACK)
                                    qiESRQ.UpdateTestResult(TestResult.PASS);
                                else if (Response.msgType == MsgType.NAK || Response.msgType == MsgType.ReceivedPowerPacket || Response.msgType == MsgType.InvalidCRCPacket)
                                    qiESRQ.UpdateTestResult(TestResult.ReviewRequired);

                                qiESRQ.UpdateTestDesc("Response for SRQ/rep packet is " + Response.msgType);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qiESRQ, Response.GlobalPktIndex, Response.dStartTime, Response.dStopTime);

                            }
                            else
                            {
                                qiESRQ.UpdateTestResult(TestResult.FAIL);
                                qiESRQ.UpdateTestDesc("No response was generated for SRQ/rep packet, verify the setup and rerun");
                            }
                            qITest.AddTest(qiESRQ);

                        }
                        else
                        {
                            qiESRQ.UpdateTestDesc("Tester unable to send SRQ/rep packet ,Verify the setup and rerun");
                            qiESRQ.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(qiESRQ);
                        }
                    }
                    else
                    {
                        qiQESR.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        qiQESR.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(qiQESR);
                    }

                }
                else
                {
                    qITestPhase.UpdateTestDesc("Could not find SRQ/rep packet");
                    qITestPhase.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITestPhase);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Sub-results added before the failure stay in qITest,
                // and the method returns isvalidated as it stands.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ALL, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return isvalidated;
        }
        /// <summary>
        /// Describes the single expected message for the wait in ExecuteTestcase: a
        /// Specific_Request element keyed on MsgDecodedEnum.Response, with the texts shown when it
        /// has and has not arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Messages = new List<StatusMessageElement>();
            StatusMessageElement eMsg1 = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.Response);
            eMsg1.strReceivedExpData = "Tester sent SRQ/Rep data packet.";
            eMsg1.strNotreceivedExpData = "Tester yet to send SRQ/Rep data packet, please adjust the coil!";

            Messages.Add(eMsg1);
            return new StatusMessage(Messages, 1);
        }

    }


}
