/*
 * Drives the tester through one power transfer run, then grades the captured packet traffic for an
 * ADC/end sequence. ExecuteTestcase starts the service and applies test 3 settings with end-packet
 * read-back values. It then asks for 2 V and 5 V, waits while AddStatusMsgs feeds the status
 * display, and stores the captured messages as a QIvalidationhelper. ValidateTest has to run
 * afterwards, because it grades only the first stored helper. It adds each check as a QITestResult
 * to the test's result object: the power transfer phase, the ADC/end packet, and four attempts at
 * the RP/0, CE, ADC/end sequence, each with the BSUT response.
 */
using AppFrameWork;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_001 : iTestCase
    {
        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>
        /// ExecuteTestcase fills this only when the test is selected; ValidateTest reads element 0,
        /// so an empty list leads straight to the FAIL branch.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


        private QI_TesterCommCfg m_ObjComm = null;

        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;
        #endregion Properties

        #region Ctor
        /// <summary>
        /// The helper list starts empty, so calling ValidateTest before ExecuteTestcase has stored
        /// a capture gives the "Could not capture" FAIL.
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion Ctor

        /// <summary>
        /// Execute the TestCase
        /// </summary>
        public bool ExecuteTestcase()
        {
            // The return value stays false; what the run produces is the helper it adds to
            // qIvalidationhelpers.
            bool blnTest = false;

            //start the test case
            ObjComm.Start_Service(testCase.TestId, null);

            // The service is started and stopped in every case; only a selected test drives the
            // tester and records messages.
            if (testCase.TestResultObject.m_IsSelected)
            {

                //Enumerate Read Back Values for End Pack
                List<byte> enumsEPT = new List<byte>();
                // EnumDecodeV_1_3 replaces the empty list. Two zero bytes are then appended before
                // the list is passed to StartTestCase_V_1_3 as enumDecodesV_1_3.
                enumsEPT = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.READ_BACK_END_PACKET);
                //Append enums
                enumsEPT.Add(0);
                enumsEPT.Add(0);

                // CPC is used for the settings, the 5 V step, the wait and the stored helper,
                // while the 2 V step is issued with BPC.
                CoilType Ccoil = CoilType.CPC;
                
                //apply settings
                ObjComm.StartTestCase_V_1_3(3, Ccoil, SectionID.PTX_SECTION, true, enumDecodesV_1_3: enumsEPT, WarmTemperature: -1);
                
                //Plase 2V
                ObjComm.Pol_UserInteractions(TestAction.VOUT_2VDC, CoilType.BPC);

                //Please 5V to Start test case
                ObjComm.Pol_UserInteractions(TestAction.VOUT_5VDC, Ccoil);
                //wait with status messages
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Add the Updated msgs
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.POWER_TRANSFER_PHASE, Ccoil));
            }

            // stop the service
            ObjComm.Stop_Service(testCase.TestId);

            return blnTest;
        }


        public bool ValidateTest()
        {
            bool blntest = false;

            // Only the first helper is graded, even if several were stored by repeated
            // ExecuteTestcase calls.
            if (qIvalidationhelpers.Count > 0)
            {
                blntest = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Called after the sub-results have been added, so the parent object's TestResult
                // is applied again as its final state.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return blntest;
        }

        /// <summary>
        /// Each check appends its QITestResult to qITest as soon as it is decided. If an exception
        /// occurs, the results added so far remain and the exception is only logged.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            bool blnTest = false;

            try
            {
                // Four results share the IDs ResultID1 to ResultID4. The loop replaces the third
                // and fourth with new objects on every pass, so they are added several times under
                // different titles.
                QITestResult measureResult = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", (int)MeasureResultID.ResultID1);
                QITestResult measureResult_2 = new QITestResult("TD_8_4_3 : Verify ADC/end Packet", (int)MeasureResultID.ResultID2);
                QITestResult measureResult_3 = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", (int)MeasureResultID.ResultID3);
                QITestResult measureResult_4 = new QITestResult("TD_8_4_3 : Verify Response of ADC/end Packet", (int)MeasureResultID.ResultID4);

                // Looks for a power transfer phase holding an ADC_END packet whose POWER_CONTROL
                // element is 0. A null result fails the phase check below.
                QIPhaseControl phase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.ADC_END, 0, MsgDecodedEnum.POWER_CONTROL, false);

                if (phase != null)
                {
                    // Once such a phase exists, the phase used for all later checks is the one
                    // GetMaxPhaseMsgs picks for ADC_END, not the one found above.
                    phase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.ADC_END);

                    //Verify PTx is in PT phase
                    measureResult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(measureResult);

                    // Requests ADC_END packet number 1 from the chosen phase; its start time goes
                    // into the ADC/end description.
                    QIMsg endMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(phase, MsgType.ADC_END, 1);

                    if (endMsg != null)
                    {
                        measureResult_2.UpdateTestResult(TestResult.PASS);
                        measureResult_2.UpdateTestDesc("Tester sent ADC/end packet at " + StaticHelpers.FormatTime(endMsg.dStartTime, Units.MilliSeconds));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(measureResult_2, endMsg.GlobalPktIndex, endMsg.dStartTime, endMsg.dStopTime);
                        qITest.AddTest(measureResult_2);

                        List<MsgType> qIMsgTypes = new List<MsgType>() { MsgType.COMM, MsgType.Control_Error, MsgType.ADC_END };
                        List<MsgType> foundMsgTypes = null;

                        // With three expected types this gives four passes, i = 0 to 3, each
                        // asking GetQImsgSequencefromList for occurrence i of the COMM,
                        // Control_Error, ADC_END sequence.
                        int max_loop = qIMsgTypes.Count + 1;
                        for (int i = 0; i < max_loop; i++)
                        {
                            measureResult_3 = new QITestResult("TD_8_4_3 : Verify " + StaticHelpers.nthDescription(i + 1) + " Inserted Packet sequence", (int)MeasureResultID.ResultID3);
                            measureResult_4 = new QITestResult("TD_8_4_3 : Verify Response of " + StaticHelpers.nthDescription(i + 1) + " ADC/end Packet", (int)MeasureResultID.ResultID4);

                            // foundMsgTypes is set by the call and read only when the sequence
                            // length matches. A null list fails the Count test below through the
                            // null-conditional operator.
                            List<QIMsg> checkMsgs = ObjComm.objhelper.GetQImsgSequencefromList(phase.qIMsgs, qIMsgTypes, out foundMsgTypes, i, true);

                            // Only a three-packet match is graded element by element: index 0 is
                            // checked as COMM and index 2 as ADC_END.
                            if (checkMsgs?.Count == qIMsgTypes.Count)
                            {

                                //Comm
                                if (checkMsgs[0].msgType == MsgType.COMM)
                                {
                                    QIMsgElement Commelement = ObjComm.objhelper.GetQIdecodedElement(checkMsgs[0].iMsgElements, MsgDecodedEnum.RECOMMENDED_POWER);

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(measureResult_3, checkMsgs[0].GlobalPktIndex, checkMsgs[0].dStartTime, checkMsgs[0].dStopTime);

                                    // RP/0 means the RECOMMENDED_POWER element decodes to 0; any
                                    // other value fails and is shown via DecodedVal.
                                    if (Commelement.ParamValue == 0)
                                    {

                                        measureResult_3.UpdateTestResult(TestResult.PASS);
                                        measureResult_3.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(checkMsgs.First().dStartTime, Units.MilliSeconds));
                                    }
                                    else
                                    {
                                        measureResult_3.UpdateTestResult(TestResult.FAIL);
                                        measureResult_3.UpdateTestDesc("Tester sent RP/" + Commelement.DecodedVal.ToString() + " in the sequence, at " + StaticHelpers.FormatTime(checkMsgs.First().dStartTime, Units.MilliSeconds));
                                    }
                                }
                                if (checkMsgs[2].msgType == MsgType.ADC_END)
                                {
                                    QIMsgElement endElement = ObjComm.objhelper.GetQIdecodedElement(checkMsgs[2].iMsgElements, MsgDecodedEnum.POWER_CONTROL);

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(measureResult_3, checkMsgs[2].GlobalPktIndex, checkMsgs[2].dStartTime, checkMsgs[2].dStopTime);

                                    // A missing POWER_CONTROL element makes the comparison false,
                                    // so it takes the FAIL branch like a nonzero value.
                                    if (endElement?.ParamValue == 0)
                                    {
                                        measureResult_3.UpdateTestResult(TestResult.PASS);
                                        measureResult_3.UpdateTestDesc("Tester sent ADC/end in the sequence, at " + StaticHelpers.FormatTime(checkMsgs[2].dStartTime, Units.MilliSeconds));
                                    }
                                    else
                                    {
                                        measureResult_3.UpdateTestResult(TestResult.FAIL);
                                        measureResult_3.UpdateTestDesc("Tester unable to send ADC/end in the sequence, at " + StaticHelpers.FormatTime(checkMsgs[2].dStartTime, Units.MilliSeconds));
                                    }
                                }
                                // A FAIL from the RP/0 or ADC/end check above stays, as a later
                                // PASS does not replace a FAIL; the descriptions add up.
                                if (foundMsgTypes.Count > 1)
                                {
                                    // More than one entry in foundMsgTypes marks the sequence as
                                    // failed. Otherwise the pass description and timing point at
                                    // the sequence start.
                                    measureResult_3.UpdateTestResult(TestResult.FAIL);
                                    measureResult_3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC/end");
                                }
                                else
                                {
                                    measureResult_3.UpdateTestResult(TestResult.PASS);
                                    measureResult_3.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADC/end at " + StaticHelpers.FormatTime(checkMsgs.First().dStartTime, Units.MilliSeconds));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(measureResult_3, checkMsgs[2].GlobalPktIndex, checkMsgs.First().dStartTime, checkMsgs.First().dStopTime);
                                }

                                // The ADC_END packet from the matched sequence is the request
                                // whose BSUT reply is looked up in the whole phase.
                                QIMsg endpkt = checkMsgs.Find(x => x.msgType == MsgType.ADC_END);

                                if (endpkt != null)
                                {
                                    QIMsg Response = ObjComm.objhelper.GetQImessageResponse(phase.qIMsgs, endpkt, MsgDecodedEnum.QI_1_2_COMPLIANCE);

                                    if (Response != null)
                                    {
                                        // TX_EPT or RX_NEGOTIATION_COMPLETE passes; any other
                                        // reply type gives NA rather than FAIL, and the
                                        // description still names the type seen.
                                        if (Response.msgType == MsgType.TX_EPT || Response.msgType == MsgType.RX_NEGOTIATION_COMPLETE) measureResult_4.UpdateTestResult(TestResult.PASS);
                                        else measureResult_4.UpdateTestResult(TestResult.NA);

                                        measureResult_4.UpdateTestDesc("BSUT generated " + Response.msgType.ToString() + " response for ADC/end packet at " + StaticHelpers.FormatTime(Response.dStartTime, Units.MilliSeconds));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(measureResult_4, Response.GlobalPktIndex, Response.dStartTime, Response.dStopTime);
                                    }
                                    else
                                    {
                                        // No reply at all is a FAIL, timed at the ADC/end packet
                                        // itself.
                                        measureResult_4.UpdateTestResult(TestResult.FAIL);
                                        measureResult_4.UpdateTestDesc("No Response is observed for ADC/end packet at " + StaticHelpers.FormatTime(endpkt.dStartTime, Units.MilliSeconds));
                                    }
                                }

                            }
                            else
                            {
                                // A missing or short sequence fails both the sequence and the
                                // response checks for this pass. The response result gets no
                                // description here.
                                measureResult_3.UpdateTestResult(TestResult.FAIL);
                                measureResult_3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC/end for " + StaticHelpers.nthDescription(i + 1) + " time.");
                                measureResult_4.UpdateTestResult(TestResult.FAIL);
                            }
                            // Both results are added on every pass, so a full run adds four pairs
                            // whether or not each sequence was found.
                            qITest.AddTest(measureResult_3);
                            qITest.AddTest(measureResult_4);
                        }
                    }
                    else
                    {
                        // The phase was present but the requested ADC/end packet was not, so the
                        // phase result already added stays PASS and only this one fails.
                        measureResult_2.UpdateTestResult(TestResult.FAIL);
                        measureResult_2.UpdateTestDesc("Tester unable to send ADC/end data packet.");
                        qITest.AddTest(measureResult_2);
                    }
                }
                else
                {
                    // Without a matching phase only the first result is added, and the loop
                    // results are never created.
                    measureResult.UpdateTestResult(TestResult.FAIL);
                    measureResult.UpdateTestDesc("Tester unable to send ADC/end data packet.");
                    qITest.AddTest(measureResult);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Errors, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return blnTest;
        }

        /// <summary>
        /// This method Add list of status messages to be dispalyed on Testerbox during validation
        /// </summary>
        ///
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> smeList = new List<StatusMessageElement>();
            // Shown while waitforvalidMsgs runs: a Control_Error packet is taken as a sign that
            // communication with the BSUT is established.
            StatusMessageElement comm = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.QI_1_2_COMPLIANCE);
            comm.strReceivedExpData = "Tester establishes Communication with BSUT.";
            comm.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            smeList.Add(comm);

            // The second entry expects ADC_END with POWER_CONTROL 0, the same value ValidateTest
            // later looks for.
            StatusMessageElement adcend = new StatusMessageElement(MsgType.ADC_END, false, 2, MsgDecodedEnum.POWER_CONTROL, 0);
            adcend.strReceivedExpData = "Tester sent ADC/end data packet.";
            adcend.strNotreceivedExpData = "Tester yet to send ADC/end, please adjust the coil!";
            smeList.Add(adcend);

            // The StatusMessage holds the two elements above and is given the value 2.
            return new StatusMessage(smeList, 2);
        }
    }
}
