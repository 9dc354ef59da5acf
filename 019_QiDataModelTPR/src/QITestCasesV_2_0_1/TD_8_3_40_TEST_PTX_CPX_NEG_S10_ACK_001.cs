/*
 * Runs the tester for the CoilType1000 case and then grades the traffic it captured.
 * ExecuteTestcase starts the tester service. For a selected test it also starts the test section,
 * runs the user-interaction checks, waits for messages using the expectation built by
 * AddStatusMsgs, and stores the capture as one validation helper, and in every case it stops the
 * service at the end. ValidateTest then checks the first stored helper. It finds the Idle phase
 * that carries the SRQ sequence, follows the SRQ/fsk, gp, rep, rp, rpr and en packets in order,
 * and judges the BSUT response to SRQ/en, recording each verdict as a sub-result on the test's
 * result object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Define class for TD_8_3_40_TEST_PTX_CPX_NEG_S10_ACK_001
    /// </summary>

    class TD_8_3_40_TEST_PTX_CPX_NEG_S10_ACK_001 : iTestCase
    {

        /// <summary>
        /// Define Variables
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be set through testCase before either ExecuteTestcase or ValidateTest is called,
        /// because both read its TestId and TestResultObject without a null check.
        /// </summary>
        private TestCaseDetails testObj = null;

        #region Properties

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

        /// <summary>
        /// Each selected run of ExecuteTestcase appends one helper and nothing here clears the
        /// list, so after repeated runs ValidateTest still reads the first capture.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        /// <summary>
        /// Constructor for TD_8_3_40_TEST_PTX_CPX_NEG_S10_ACK_001
        /// </summary>
        public TD_8_3_40_TEST_PTX_CPX_NEG_S10_ACK_001()
        {
            // The helper list starts empty, so ValidateTest sees a Count of 0 and reports
            // NotTested until a selected ExecuteTestcase has stored a capture.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Function to execute test
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool blnRetVal = false;
            // The service is started before the selection check and stopped at the end of the
            // method, so it is started and stopped even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false);
            // An unselected test captures nothing, which leaves the helper list empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region Execute Testcase

                #region For CoilType1000 (Tester sent sequence of SRQ)

                #region Step1:Place coil on the Tester
                //Tester sent sequence of SRQ
                ObjComm.StartTestCase_V_1_3(34, CoilType.TYPE1000,
                  SectionID.SEC_3_3_5_5_CLOSE_PROXIMITY, false, true);
                // The mandatory-field check is made with the TPR_DEFAULT coil type, while the
                // active-inserter check below uses TYPE1000.
                ObjComm.Pol_UserInteractions(TestAction.MandatoryFieldCheck, CoilType.TPR_DEFAULT,
                              true, true, false);


                ObjComm.Pol_UserInteractions(TestAction.CheckActiveInserter, CoilType.TYPE1000,
         true, true, false);
                #endregion

                #region Wait for BSUT response for 10 seconds
                // Wait for BSUT response for 10 seconds
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                #endregion

                // Bundles the messages returned by Getupdatedmsgs with the CoilType1000 subtest
                // tag; ValidateTest later reads this helper's QIPhaseControl and qIMsgs.
                _qivalidation.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CoilType1000Subtest, CoilType.TYPE1000));

                #endregion

                #endregion
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            // blnRetVal is never set, so this always returns false; the verdict is recorded only
            // through the later ValidateTest.
            return blnRetVal;
        }

        /// <summary>
        /// Function to Validate each test cases
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {

            bool blnRetVal = false;

            // Only the first helper is graded. An empty list, for example after an unselected run,
            // takes the NotTested branch instead.
            if (qIvalidationhelpers.Count > 0)
            {
                // The inner overload adds its sub-results to the test's own result object;
                // afterwards that object's current TestResult is passed back into
                // UpdateTestResult. The inner method never sets its flag, so blnRetVal stays
                // false.
                blnRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }

            return blnRetVal;
        }

        /// <summary>
        /// ValidateTest Function
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnRetVal = false;
            try
            {
                
                // These four sub-results are numbered 2 to 5, and each one reaches qITest only on
                // paths that call AddTest for it, so a run that stops early records fewer
                // sub-results.
                QITestResult negotiaionTest = new QITestResult("TD_8_3_40 : Verify Negotiation Phase", 2);
                QITestResult insertedPktSeq = new QITestResult("TD_8_3_40 : Verify Inserted Packet sequence", 3);
                QITestResult insertedPktValid = new QITestResult("TD_8_3_40 : Validate Inserted Packets ", 4);
                QITestResult dataPktValid = new QITestResult("TD_8_3_40 : Verify Response of SRQ/en data packet", 5);

                QIPhaseControl SrqPhaseActive = null;
                QIPhaseControl checkSrqPhaseActive = qIvalidationhelper.QIPhaseControl;

                #region Step2:Ensure Validate Transition out of Idle phase
                // If a negotiation phase is found, the SRQ phase is the Idle phase just before
                // that phase's index. Otherwise the search looks for an Idle phase holding a
                // SpecRevision message decoded as TranstionFromNegotiateToSSRP, first with the
                // final argument true and then, if that finds nothing, with false.
                QIPhaseControl negotiationPhase = ObjComm.objhelper.GetExpectedQIphase(checkSrqPhaseActive, Phase_Type.Negotiation_phase, 0, 0);
                if (negotiationPhase != null)
                {
                    SrqPhaseActive = ObjComm.objhelper.GetPreviousQIPhase(checkSrqPhaseActive, Phase_Type.Idle, negotiationPhase.index);
                }
                else
                {
                    SrqPhaseActive = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(checkSrqPhaseActive, Phase_Type.Idle, MsgType.SpecRevision, 0, MsgDecodedEnum.TranstionFromNegotiateToSSRP, true);
                    if (SrqPhaseActive == null)
                    {
                        SrqPhaseActive = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(checkSrqPhaseActive, Phase_Type.Idle, MsgType.SpecRevision, 0, MsgDecodedEnum.TranstionFromNegotiateToSSRP, false);
                    }
                }
                #endregion

                if (SrqPhaseActive != null)
                {
                    negotiaionTest.UpdateTestResult(TestResult.PASS);
                  
                    // The negotiation check passes as soon as an SRQ phase is located and is added
                    // at once, before any packet checks.
                    qITest.AddTest(negotiaionTest, true);

                    List<QIMsg> lstSrqMsg = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(SrqPhaseActive.qIMsgs, MsgType.SpecRevision);

                    QIMsg srqFskPkt = null;
                    QIMsg srqGpPkt = null;
                    QIMsg srqRepPkt = null;
                    QIMsg srqRpPkt = null;
                    QIMsg srqRprPkt = null;
                    QIMsg srqEnPkt = null;

                    #region Step3: Tester should send SRQ/fsk packet
                    // The first SRQ must be found with argument 3.0 and must also be a
                    // SpecRevision message; otherwise the whole packet chain is skipped.
                    srqFskPkt = ObjComm.objhelper.GetExpectedQIMessage(SrqPhaseActive.qIMsgs, MsgType.SpecRevision, MsgDecodedEnum.TranstionFromNegotiateToSSRP, 3.0);
                    if (srqFskPkt != null && srqFskPkt.msgType == MsgType.SpecRevision)
                    {
                        // insertedPktSeq is set to PASS here, but any later packet that is missing
                        // overwrites it with NotTested. For example, if gp and rep are found but
                        // rp is not, the result ends as NotTested with the SRQ/rp message, after
                        // the fsk, gp and rep times were already described.
                        insertedPktSeq.UpdateTestResult(TestResult.PASS);
                        insertedPktSeq.UpdateTestDesc("Tester sent SRQ/fsk packet at " + StaticHelpers.FormatTime(srqFskPkt.dStartTime, Units.MILLI), -1);
                        ObjComm.objhelper.VerifySpecificRequest_V2_0(insertedPktValid, srqFskPkt, 3, -1, 3, 0, 0);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(insertedPktSeq, srqFskPkt.GlobalPktIndex, srqFskPkt.dStartTime, srqFskPkt.dStopTime);

                        // The response to SRQ/fsk is searched only among the SRQ phase's messages;
                        // a missing response or any type other than DACK stops the chain at this
                        // point.
                        QIMsg fskPktRes = ObjComm.objhelper.GetQImessageResponse(SrqPhaseActive.qIMsgs, srqFskPkt, MsgDecodedEnum.CheckResponse);
                        if (fskPktRes != null && fskPktRes.msgType == MsgType.DACK)
                        {
                            #region Step4: Tester should send the remaining SRQ packets
                            // Each later packet is searched only after the iMsgInd of the one
                            // before it, which enforces the order gp, rep, rp, rpr, en. The
                            // numeric argument differs per packet: 1.0, 5.0, 4.0, 2.0 and 0.0 in
                            // turn.
                            srqGpPkt = ObjComm.objhelper.GetExpectedLastQIMessage(SrqPhaseActive.qIMsgs, MsgType.SpecRevision, MsgDecodedEnum.TranstionFromNegotiateToSSRP, 1.0, srqFskPkt.iMsgInd);
                            if (srqGpPkt != null)
                            {
                                insertedPktSeq.UpdateTestDesc("Tester sent SRQ/gp packet at " + StaticHelpers.FormatTime(srqGpPkt.dStartTime, Units.MILLI), -1);
                                ObjComm.objhelper.VerifySpecificRequest(insertedPktValid, srqGpPkt, 1, -1, 10, -1);

                                srqRepPkt = ObjComm.objhelper.GetExpectedLastQIMessage(SrqPhaseActive.qIMsgs, MsgType.SpecRevision, MsgDecodedEnum.TranstionFromNegotiateToSSRP, 5.0, srqGpPkt.iMsgInd);
                                if (srqRepPkt != null)
                                {
                                    insertedPktSeq.UpdateTestDesc("Tester sent SRQ/rep packet at " + StaticHelpers.FormatTime(srqRepPkt.dStartTime, Units.MILLI), -1);
                                    ObjComm.objhelper.VerifySpecificRequest(insertedPktValid, srqRepPkt, 5, -1, 62, -1);

                                    srqRpPkt = ObjComm.objhelper.GetExpectedLastQIMessage(SrqPhaseActive.qIMsgs, MsgType.SpecRevision, MsgDecodedEnum.TranstionFromNegotiateToSSRP, 4.0, srqRepPkt.iMsgInd);
                                    if (srqRpPkt != null)
                                    {
                                        insertedPktSeq.UpdateTestDesc("Tester sent SRQ/rp packet at " + StaticHelpers.FormatTime(srqRpPkt.dStartTime, Units.MILLI), -1);
                                        ObjComm.objhelper.VerifySpecificRequest(insertedPktValid, srqRpPkt, 4, -1, 10, -1);

                                        srqRprPkt = ObjComm.objhelper.GetExpectedLastQIMessage(SrqPhaseActive.qIMsgs, MsgType.SpecRevision, MsgDecodedEnum.TranstionFromNegotiateToSSRP, 2.0, srqRpPkt.iMsgInd);
                                        if (srqRprPkt != null)
                                        {
                                            insertedPktSeq.UpdateTestDesc("Tester sent SRQ/rpr packet at " + StaticHelpers.FormatTime(srqRprPkt.dStartTime, Units.MILLI), -1);

                                            srqEnPkt = ObjComm.objhelper.GetExpectedLastQIMessage(SrqPhaseActive.qIMsgs, MsgType.SpecRevision, MsgDecodedEnum.TranstionFromNegotiateToSSRP, 0.0, srqRprPkt.iMsgInd);
                                            if (srqEnPkt != null)
                                            {
                                                insertedPktSeq.UpdateTestDesc("Tester sent SRQ/en packet at " + StaticHelpers.FormatTime(srqEnPkt.dStartTime, Units.MILLI), -1);
                                                negotiaionTest.UpdateTestDesc("Tester sent expected packet sequence ie, SRQ/fsk SRQ/gp SRQ/rep SRQ/rp SRQ/rpr SRQ/en", -1);
                                                ObjComm.objhelper.VerifySpecificRequest(insertedPktValid, srqEnPkt, 0, 3, -1, -1);

                                                #region Step 5: Bsut should respond to data packet
                                                // Unlike the SRQ/fsk response, this response is
                                                // searched in the whole capture of the helper rather
                                                // than only in the SRQ phase's messages.
                                                QIMsg dataPktRes = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, srqEnPkt, MsgDecodedEnum.CheckResponse);
                                                if (dataPktRes != null)
                                                {
                                                    // DACK passes; any other response type fails, and
                                                    // the type found is written into the description
                                                    // below either way.
                                                    if (dataPktRes.msgType == MsgType.DACK)
                                                        dataPktValid.UpdateTestResult(TestResult.PASS);
                                                    else
                                                    {
                                                        dataPktValid.UpdateTestResult(TestResult.FAIL);
                                                    }
                                                    dataPktValid.UpdateTestDesc("Response obtained for SRQ/en data packet is " + dataPktRes.msgType.ToString(), -1);
                                                    ModuleHelperTPR.Map_TestResult_Index_Timing(dataPktValid, dataPktRes.GlobalPktIndex, dataPktRes.dStartTime, dataPktRes.dStopTime);
                                                }
                                                else
                                                {
                                                    dataPktValid.UpdateTestResult(TestResult.NotTested);
                                                    dataPktValid.UpdateTestDesc("No Response obtained for SRQ/en data packet", -1);
                                                }
                                                // dataPktValid is added only on the path where
                                                // SRQ/en was found, so it is absent whenever the
                                                // chain stops earlier.
                                                qITest.AddTest(dataPktValid, true);
                                                #endregion
                                            }
                                            else
                                            {
                                                insertedPktSeq.UpdateTestResult(TestResult.NotTested);
                                                insertedPktSeq.UpdateTestDesc("Tester unable to send SRQ/en, Verify the setup and rerun", -1);
                                            }
                                        }
                                        else
                                        {
                                            insertedPktSeq.UpdateTestResult(TestResult.NotTested);
                                            insertedPktSeq.UpdateTestDesc("Tester unable to send SRQ/rpr, Verify the setup and rerun", -1);
                                        }
                                    }
                                    else
                                    {
                                        insertedPktSeq.UpdateTestResult(TestResult.NotTested);
                                        insertedPktSeq.UpdateTestDesc("Tester unable to send SRQ/rp, Verify the setup and rerun", -1);
                                    }
                                }
                                else
                                {
                                    insertedPktSeq.UpdateTestResult(TestResult.NotTested);
                                    insertedPktSeq.UpdateTestDesc("Tester unable to send SRQ/rep, Verify the setup and rerun", -1);
                                }
                            }
                            else
                            {
                                insertedPktSeq.UpdateTestResult(TestResult.NotTested);
                                insertedPktSeq.UpdateTestDesc("Tester unable to send SRQ/gp, Verify the setup and rerun", -1);
                            }
                            #endregion
                        }
                        else
                        {
                            // The SRQ/fsk packet itself was found, so insertedPktSeq keeps the
                            // PASS it was given; only the packet-validity result becomes
                            // NotTested.
                            insertedPktValid.UpdateTestResult(TestResult.NotTested);
                            insertedPktValid.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet", -1);
                        }
                    }
                    else
                    {
                        insertedPktSeq.UpdateTestResult(TestResult.NotTested);
                        insertedPktSeq.UpdateTestDesc("Tester unable to send SRQ/fsk, Verify the setup and rerun", -1);
                    }
                    // Both results are added whenever an SRQ phase was located, whatever point the
                    // packet chain reached.
                    qITest.AddTest(insertedPktSeq, true);
                    qITest.AddTest(insertedPktValid, true);

                    #endregion
                }
                else
                {
                    // Without an SRQ phase none of the packet checks run, and the negotiation
                    // result is the only sub-result added.
                    negotiaionTest.UpdateTestResult(TestResult.NotTested);
                    negotiaionTest.UpdateTestDesc("BSUT could not enter into Negotiation phase with SRQ/en packet, Verify the setup and rerun.", -1);
                    qITest.AddTest(negotiaionTest, true);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged with the test id. Any sub-results added before it
                // stay on qITest, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return blnRetVal;
        }

        /// <summary>
        /// Builds the expectation that ExecuteTestcase passes to waitforvalidMsgs. It holds a
        /// single element for SpecRevision packets decoded with CheckResponse, plus the texts shown
        /// when the packets have or have not yet arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMessageExp = new List<StatusMessageElement>();
            StatusMessageElement sm = new StatusMessageElement(
                MsgType.SpecRevision, false, 1, MsgDecodedEnum.CheckResponse);
            sm.strReceivedExpData = "Tester sent sequence of SRQ data packets.";
            sm.strNotreceivedExpData = "Tester yet to send sequence of SRQ packets, please adjust the coil!";
            lstStatusMessageExp.Add(sm);
         

            // Wraps the one-element list together with the count argument expected by
            // StatusMessage.
            StatusMessage returnStatusMessages = new StatusMessage(lstStatusMessageExp, 1);
            return returnStatusMessages;
        }
    }

}
