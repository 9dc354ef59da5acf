/*
 * Runs test 23 against the tester and grades the captured traffic. ExecuteTestcase starts the
 * service, starts the test without extra request bytes, prompts the user, waits for messages and
 * stores the capture as a QIvalidationhelper. ValidateTest grades the first stored helper: it
 * looks for a Digital_Ping phase containing a Specific_Request whose StopCharging_RepingTime
 * decodes to 2, and then checks the response to that request. ExecuteTestcase must run first; with
 * no helper stored, the case is marked FAIL.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    using System;
    using System.Collections.Generic;
    using AppFrameWork;
    using QiDataResultsModel;

    /// <summary>
    /// A caller must set testCase before either method runs, because both methods dereference it
    /// directly.
    /// </summary>
    class TD_8_3_23_TEST_PTX_CPX_NEG_S08_RPR_001 : iTestCase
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
        public TD_8_3_23_TEST_PTX_CPX_NEG_S08_RPR_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // ExecuteTestcase appends one helper per selected run, and ValidateTest reads only
            // index 0.
            _qivalidation = new List<QIvalidationhelper>();
        }




        /// <summary>
        /// Executes the Test Case 
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool ishandled = false;
            // The service is started and stopped around the selection check, so both calls happen
            // even for an unselected case.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {



                // No extra request bytes are passed here. Validation instead looks for a
                // Specific_Request whose StopCharging_RepingTime decodes to 2.
                ObjComm.StartTestCase_V_1_3(23, CoilType.PrimaryCoil, SectionID.PowerTransmitter, false, true);
                ObjComm.Pol_UserInteractions(TestAction.MouseClick, CoilType.SecondaryCoil, true);

                bool state = true;
                ObjComm.Pol_UserInteractions(TestAction.Alert, state: state);

                // The wait uses the single expectation built by AddStatusMsgs. The messages
                // captured up to that point become the helper on the next line.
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
            // An empty helper list means no capture took place, so the case fails with a setup
            // message.
            if (qIvalidationhelpers.Count > 0)
            {
                isvalidated = this.ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult after the overload has added its
                // sub-results.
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
                QITestResult qITestPhase = new QITestResult("TD_8_3_23 : Verify Negotiation Phase", Convert.ToInt32(GroupID.Group1));
                QITestResult qiQERPR = new QITestResult("TD_8_3_23 : Verify SRQ/RPR packet", Convert.ToInt32(GroupID.Group2));
                QITestResult qiQESRP = new QITestResult("TD_8_3_23 : Verify the Response of SRQ/RPR packet", Convert.ToInt32(GroupID.Group3));
                // A null result means no Digital_Ping phase held the expected request. In that
                // case only the phase sub-result is added, as FAIL.
                QIPhaseControl qiphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Digital_Ping, MsgType.Specific_Request, Convert.ToDouble(2), MsgDecodedEnum.StopCharging_RepingTime, false);
                if (qiphase != null)
                {
                    qITestPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestPhase);

                    // Finds the same request again within the matched phase. Its presence alone
                    // passes the request sub-result; no further value is checked.
                    QIMsg specficReq = ObjComm.objhelper.GetExpectedQIMessage(qiphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.StopCharging_RepingTime, Convert.ToDouble(2));
                    if (specficReq != null)
                    {
                        qiQERPR.UpdateTestResult(TestResult.PASS);
                        qiQERPR.UpdateTestDesc("Tester sent SRQ/rpr at " + StaticHelpers.FormatTime(specficReq.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiQERPR, specficReq.GlobalPktIndex, specficReq.dStartTime, specficReq.dStopTime);

                        qITest.AddTest(qiQERPR);
                        // The response is searched for in the full captured list, starting from
                        // the matched request.
                        QIMsg Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, specficReq, MsgDecodedEnum.Response);

                        if (Response != null)
                        {
                            // ACK passes; NAK, received-power or invalid-CRC packets are marked
                            // ReviewRequired. Other types keep the result as constructed, yet the
                            // description and timing are still recorded.
                            if (Response.msgType == MsgType.ACK)
                                qiQESRP.UpdateTestResult(TestResult.PASS);
                            else if (Response.msgType == MsgType.NAK || Response.msgType == MsgType.ReceivedPowerPacket || Response.msgType == MsgType.InvalidCRCPacket)
                                qiQESRP.UpdateTestResult(TestResult.ReviewRequired);

                            qiQESRP.UpdateTestDesc("Response for SRQ/RPR packet is " + Response.msgType);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiQESRP, Response.GlobalPktIndex, Response.dStartTime, Response.dStopTime);

                        }
                        else
                        {
                            // A missing response fails this sub-result only; the request
                            // sub-result added above stays PASS.
                            qiQESRP.UpdateTestResult(TestResult.FAIL);
                            qiQESRP.UpdateTestDesc("No response was generated for SRQ/RPR packet, verify the setup and rerun");


                        }
                        qITest.AddTest(qiQESRP);
                    }
                    else
                    {
                        qiQERPR.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        qiQERPR.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(qiQERPR);
                    }

                }
                else
                {
                    qITestPhase.UpdateTestDesc("Could not find SRQ/rpr packet");
                    qITestPhase.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITestPhase);

                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id. Anything already added to qITest is
                // kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ALL, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return isvalidated;
        }
        /// <summary>
        /// Builds the one expectation used by the wait: a Specific_Request element keyed on
        /// MsgDecodedEnum.Response, with the user texts for received and not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Messages = new List<StatusMessageElement>();
            StatusMessageElement eMsg1 = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.Response);
            eMsg1.strReceivedExpData = "Tester sent SRQ/rpr data packet.";
            eMsg1.strNotreceivedExpData = "Tester yet to send SRQ/rpr data packet, please adjust the coil!";
            Messages.Add(eMsg1);
            return new StatusMessage(Messages, 1);
        }

    }


}
