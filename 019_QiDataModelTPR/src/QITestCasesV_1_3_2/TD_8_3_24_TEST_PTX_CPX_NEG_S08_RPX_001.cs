/*
 * Runs test 24 against the tester and grades the captured traffic. ExecuteTestcase starts the
 * service, starts the test with two extra bytes appended to a Specific_Request, prompts the user,
 * waits for messages and stores the capture as a QIvalidationhelper. ValidateTest grades the first
 * stored helper. It finds a Digital_Ping phase holding a Specific_Request whose PTMax decodes to
 * 20, then within that phase a Specific_Request whose StopCharging_RepingTime decodes to 4. It
 * checks that request's PTMax and then its response. ExecuteTestcase must run first; otherwise the
 * case is marked FAIL.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    using System;
    using System.Collections.Generic;
    using AppFrameWork;
    using QiDataResultsModel;

    /// <summary>
    /// testCase must be set before either method runs, because both methods use it without a null
    /// check.
    /// </summary>
    class TD_8_3_24_TEST_PTX_CPX_NEG_S08_RPX_001 : iTestCase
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
        public TD_8_3_24_TEST_PTX_CPX_NEG_S08_RPX_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // One helper is added per selected run, and ValidateTest grades only the first.
            _qivalidation = new List<QIvalidationhelper>();
        }




        /// <summary>
        /// Executes the Test Case 
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool ishandled = false;
            // Start_Service and Stop_Service bracket the selection check, so they run even for an
            // unselected case.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> sendOptionalQESpecificRequests = new List<byte>();

                // The request starts with the bytes EnumDecodeV_1_3 returns for SpecificRequest,
                // replacing the empty list created above.
                sendOptionalQESpecificRequests = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SpecificRequest);
                // The appended 0x04 and 20 match what validation later looks for: a
                // StopCharging_RepingTime of 4 and a PTMax of 20 on the request.
                sendOptionalQESpecificRequests.Add(0x04);
                sendOptionalQESpecificRequests.Add(20);
                // Starts test 24 on the primary coil in the power-transmitter section, passing the
                // extended request bytes.
                ObjComm.StartTestCase_V_1_3(24, CoilType.PrimaryCoil, SectionID.PowerTransmitter, false, true, sendOptionalQESpecificRequests);
                ObjComm.Pol_UserInteractions(TestAction.MouseClick, CoilType.SecondaryCoil, true);
                bool state = true;
                ObjComm.Pol_UserInteractions(TestAction.Alert, state: state);
                // Waits for the expectation built by AddStatusMsgs, passing 10, 180 and the
                // current iFWmsupdateCount. Getupdatedmsgs then reads what was captured.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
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


            // An empty list means nothing was captured, so the case fails without packet checks.
            if (qIvalidationhelpers.Count > 0)
            {
                isvalidated = this.ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult after the sub-results have been
                // added.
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
                QITestResult qITestPhase = new QITestResult("TD_8_3_24 : Verify Negotiation Phase", Convert.ToInt32(GroupID.Group1));
                QITestResult qirpx = new QITestResult("TD_8_3_24 : Verify SRQ/RP packet", Convert.ToInt32(GroupID.Group2));
                QITestResult qiresponse = new QITestResult("TD_8_3_24 : Verify the Response of SRQ/RP packet", Convert.ToInt32(GroupID.Group3));
                // Matches a Digital_Ping phase by a Specific_Request whose PTMax decodes to 20. If
                // nothing matches, the phase fails with the 20W description.
                QIPhaseControl qiphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Digital_Ping, MsgType.Specific_Request, Convert.ToDouble(20), MsgDecodedEnum.PTMax, false);
                if (qiphase != null)
                {
                    qITestPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestPhase);

                                       // The request is located by StopCharging_RepingTime equal
                                       // to 4. Its PTMax element is checked separately below.
                                       QIMsg findsrqrp = ObjComm.objhelper.GetExpectedQIMessage(qiphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.StopCharging_RepingTime, 4);
                    if (findsrqrp != null)
                    {
                        // PASS is set first and then overwritten by the PTMax check below, so the
                        // final request result depends only on that check.
                        qirpx.UpdateTestResult(TestResult.PASS);
                        qirpx.UpdateTestDesc("Tester sent SRQ/rp at " + StaticHelpers.FormatTime(findsrqrp.dStartTime));
                        
                        QIMsgElement nextrepingtime = ObjComm.objhelper.GetQIdecodedElement(findsrqrp.iMsgElements, MsgDecodedEnum.PTMax);

                        // Passes only when the PTMax element exists and decodes to 20. For
                        // example, a decoded value of 15 gives FAIL.
                        if (nextrepingtime != null && nextrepingtime.DecodedVal == 20)
                            qirpx.UpdateTestResult(TestResult.PASS);
                        else
                            qirpx.UpdateTestResult(TestResult.FAIL);

                        // The "#0.##" format prints at most two decimals, so 20 appears as "20"
                        // and 19.5 as "19.5".
                        qirpx.UpdateTestDesc("Tester set New reference power value to " + nextrepingtime.DecodedVal.ToString("#0.##"));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qirpx, findsrqrp.GlobalPktIndex, findsrqrp.dStartTime, findsrqrp.dStopTime);
                        qITest.AddTest(qirpx);
                        // The response to the request is searched for in the full captured list,
                        // not only in the matched phase.
                        QIMsg Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, findsrqrp, MsgDecodedEnum.Response);

                        if (Response != null)
                        {
                            // ACK passes; NAK, received-power or invalid-CRC packets are marked
                            // ReviewRequired. Any other type keeps the result as constructed.
                            if (Response.msgType == MsgType.ACK)
                                qiresponse.UpdateTestResult(TestResult.PASS);
                            else if (Response.msgType == MsgType.NAK || Response.msgType == MsgType.ReceivedPowerPacket || Response.msgType == MsgType.InvalidCRCPacket)
                                qiresponse.UpdateTestResult(TestResult.ReviewRequired);

                            qiresponse.UpdateTestDesc("Response for SRQ/RP packet is " + Response.msgType);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiresponse, Response.GlobalPktIndex, Response.dStartTime, Response.dStopTime);

                        }
                        else
                        {
                            // With no response found, only this sub-result fails; the request
                            // result above stays as set.
                            qiresponse.UpdateTestResult(TestResult.FAIL);
                            qiresponse.UpdateTestDesc("No response was generated for SRQ/RP packet, verify the setup and rerun");

                            
                        }
                        qITest.AddTest(qiresponse);


                    }
                    else
                    {
                        qirpx.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        qirpx.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(qirpx);
                    }

                }
                else
                {
                    qITestPhase.UpdateTestDesc("Could not find SRQ/rp with New Reference Power value set to 20W");
                    qITestPhase.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITestPhase);

                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Sub-results added before the failure remain in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ALL, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return isvalidated;
        }
        /// <summary>
        /// Builds the single expectation for the wait in ExecuteTestcase: a Specific_Request
        /// element keyed on MsgDecodedEnum.Response, with the user texts for received and not yet
        /// received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Messages = new List<StatusMessageElement>();
            StatusMessageElement eMsg1 = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.Response);
            eMsg1.strReceivedExpData = "Tester sent SRQ/Rp data packet.";
            eMsg1.strNotreceivedExpData = "Tester yet to send SRQ/Rp data packet, please adjust the coil!";

            Messages.Add(eMsg1);
            return new StatusMessage(Messages, 1);
        }

    }


}
