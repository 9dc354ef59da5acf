/*
 * Runs one negotiation-phase test against the base station under test and grades the recorded
 * traffic. ExecuteTestcase starts the service and, only for a selected test case, starts the run,
 * requests the power-up and rest actions, waits for traffic using the status message from
 * AddStatusMsgs, and stores the captured messages as one QIvalidationhelper. ValidateTest passes
 * the first stored helper to ValidateSubTest. ValidateSubTest finds the negotiation phase holding
 * packet 48, checks for the packets the code labels GRQ/cap (49) and GRQ/id (48), and grades the
 * response to GRQ/id. That response is graded by its major and minor version and by its
 * manufacturer code compared with the self declaration form. Each check is recorded as a numbered
 * QITestResult under the test case's result object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Negotiation_Phase_Tests
{
    /// <summary>
    /// Relies on state inherited from TCExecutionAbstract: ObjComm for the link to the tester,
    /// testCase for identity and results, and the qIvalidationhelpers list that ExecuteTestcase
    /// fills and ValidateTest reads.
    /// </summary>
    class TEST_PTX_CPX_NEG_S09_IDX_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool result = false;
            
            // Start_Service and Stop_Service bracket the method, so the service is stopped even
            // when the test case is not selected and nothing is captured.
            ObjComm.Start_Service(testCase.TestId);

            // The capture steps run only for a selected test case; otherwise no helper is added
            // here and ValidateTest takes its Indeterminate branch if the list is empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(31, CoilType.PrimaryCoil,SectionID.S09);

                ObjComm.Pol_UserInteractions(TestAction.PowerUpBSUT, CoilType.NTC);
                ObjComm.Pol_UserInteractions(TestAction.Rest_BSUT, CoilType.PrimaryCoil);
                // Waits with the arguments 10 and 180 plus the status message built by
                // AddStatusMsgs, whose texts tell the operator whether GRQ/ID has been sent. The
                // wait's return value is not checked, so whatever Getupdatedmsgs returns next is
                // taken as the capture.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount,AddStatusMsgs());
                // One helper is added, tagged NONE and PrimaryCoil, and ValidateTest reads it at
                // index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PrimaryCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // An empty list means ExecuteTestcase captured nothing, for example when the test case
            // was not selected.
            if (qIvalidationhelpers.Count>0)
            {
                result=ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's own current TestResult back in, after ValidateSubTest
                // has added its subtests to that object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Indeterminate);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
           
            return result;
        }
        /// <summary>
        /// Adds numbered subtests to qITest; any exception is logged and a failed response result
        /// is added, and the subtests added before the throw stay in the report.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {

                // The second constructor argument numbers the subtests 2 to 5, and each title is
                // prefixed with the spec test ID.
                QITestResult NEGOTIATION_PHASE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation phase", 2);
                QITestResult Getconfigurationrequest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ/cap packet", 3);
                QITestResult GrqidData = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ/id packet", 4);
                QITestResult PTidData = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of GRQ/id packet", 5);
                // Looks for the negotiation phase containing a general request with standard
                // packet number 48, the same number looked up below as GRQ/id. A null here records
                // only an Indeterminate phase result.
                QIPhaseControl NPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase,
                MsgType.General_Request, 48, MsgDecodedEnum.MSG_PACKET_NUMBER_STANDARD);
                if (NPhase != null)
                {
                    NEGOTIATION_PHASE.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(NEGOTIATION_PHASE);
                    List<QIMsg> grqmsgs= ObjComm.objhelper.GetListOfSimilarPacketsinPhase(NPhase.qIMsgs, MsgType.General_Request);
                    QIMsg GRQCAP = ObjComm.objhelper.GetExpectedQIMessage(NPhase.qIMsgs, MsgType.General_Request, MsgDecodedEnum.MSG_PACKET_NUMBER_STANDARD, 49);
                    QIMsg GRQID = ObjComm.objhelper.GetExpectedQIMessage(NPhase.qIMsgs, MsgType.General_Request, MsgDecodedEnum.MSG_PACKET_NUMBER_STANDARD, 48);
                    // The presence of GRQ/cap is not a pass. When found, it is recorded as
                    // Indeterminate with its time, packet index and timing; its absence passes.
                    if (GRQCAP != null)
                    {
                        Getconfigurationrequest.UpdateTestResult(TestResult.Indeterminate);
                        Getconfigurationrequest.UpdateTestDesc("GRQ/cap data packet is observed at " + StaticHelpers.FormatTime(GRQCAP.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Getconfigurationrequest, GRQCAP.GlobalPktIndex, GRQCAP.dStartTime, GRQCAP.dStopTime);

                    }
                    else
                    {
                        Getconfigurationrequest.UpdateTestResult(TestResult.PASS);
                        Getconfigurationrequest.UpdateTestDesc("No GRQ_cap data packet is observed.");
                        
                    }
                    qITest.AddTest(Getconfigurationrequest);

                    // The response check runs only when GRQ/id was found. Otherwise a single
                    // Indeterminate GRQ/id result ends the validation.
                    if (GRQID != null)
                    {
                        GrqidData.UpdateTestDesc("GRQ/id data packet is observed at " + StaticHelpers.FormatTime(GRQID.dStartTime));
                        GrqidData.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(GrqidData, GRQID.GlobalPktIndex, GRQID.dStartTime, GRQID.dStopTime);

                        qITest.AddTest(GrqidData);
                        // The response is searched in the whole capture,
                        // qIvalidationhelper.qIMsgs, not only in the negotiation phase. It is
                        // matched to GRQID using the PT identification response decode.
                        QIMsg PTID = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, GRQID, MsgDecodedEnum.MSG_PT_IDENTIFICATION_RESPONSE);
                        if (PTID != null)
                        {
                            // A response of any other type fails, with its type description in the
                            // text, and no version or manufacturer checks run.
                            if (PTID.msgType==MsgType.PTID)
                            {
                               // Major version must be 2 and minor version 1. These two checks and
                               // the manufacturer check below write to PTidData in turn. Each
                               // comparison uses ParamValue, while each description shows
                               // DecodedVal.
                               QIMsgElement qIMsgElement= ObjComm.objhelper.GetQIdecodedElement(PTID.iMsgElements, MsgDecodedEnum.Major_Version);
                                if (qIMsgElement.ParamValue == 2) { PTidData.UpdateTestResult(TestResult.PASS); } else { PTidData.UpdateTestResult(TestResult.FAIL); }
                                PTidData.UpdateTestDesc("Major version of Power Transmitter identification packet is " + qIMsgElement.DecodedVal.ToString() + " Expected is 2");
                                qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(PTID.iMsgElements, MsgDecodedEnum.Minor_Version);
                                if (qIMsgElement.ParamValue == 1) { PTidData.UpdateTestResult(TestResult.PASS); } else { PTidData.UpdateTestResult(TestResult.FAIL); }
                                PTidData.UpdateTestDesc("Minor version of Power Transmitter identification packet is " + qIMsgElement.DecodedVal.ToString() + " Expected is 1");
                                 qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(PTID.iMsgElements, MsgDecodedEnum.MSG_MANUFACTURER_ID);
                                // The expected manufacturer code is read as a string from the
                                // project's self declaration configuration, from the
                                // InductivePowerSupport element.
                                string ptmchex = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.InductivePowerSupport);
                                // An empty configured value makes the response result
                                // Indeterminate, and in that branch no packet index or timing is
                                // mapped onto it.
                                if (ptmchex != "")
                                {
                                    // The "0x" prefix is removed and the rest parsed as base 16,
                                    // so "0x1A2B" becomes 6699. Text that is not hex throws here
                                    // and goes to the catch, which adds a failed response result.
                                    int ptmcValue = Convert.ToInt32((ptmchex.Replace("0x", "")), 16);
                                    // Compares the configured code with the ParamValue of the
                                    // manufacturer ID element taken from the response.
                                    if (ptmcValue == qIMsgElement.ParamValue)
                                    {
                                       PTidData.UpdateTestResult(TestResult.PASS);
                                        PTidData.UpdateTestDesc(" Manufacturer code in the Identification data packet and the self declaration form are equal");
                                        
                                    }
                                    else
                                    {
                                        PTidData.UpdateTestResult(TestResult.FAIL);
                                        PTidData.UpdateTestDesc("Manufacturer code in the Identification data packet and the self declaration form are different");
                                        
                                    }
                                    // Links the response result to the response packet's global
                                    // index and its start and stop times.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(PTidData, PTID.GlobalPktIndex, PTID.dStartTime, PTID.dStopTime);
                                }
                                else
                                {
                                    PTidData.UpdateTestResult(TestResult.Indeterminate);
                                    PTidData.UpdateTestDesc("PTMC field is empty in SDF, Verify and Rerun testcase");
                                   
                                }
                                qITest.AddTest(PTidData);
                            }
                            else
                            {
                                PTidData.UpdateTestResult(TestResult.FAIL);
                                PTidData.UpdateTestDesc("Observed Response for GRQ PT-ID data packet is "+ EnumHelper.GetEnumDescription(PTID.msgType) + ", Expected response is Power Transmitter identification packet");
                                qITest.AddTest(PTidData);
                            }
                        }
                        else
                        {
                           PTidData.UpdateTestResult(TestResult.Indeterminate);
                            PTidData.UpdateTestDesc("No response is logged for GRQ/id packet, Verify the setup and rerun.");
                            qITest.AddTest(PTidData);
                        }

                    }
                    else
                    {
                        GrqidData.UpdateTestResult(TestResult.Indeterminate);
                        GrqidData.UpdateTestDesc("Could not find GRQ/id packet");
                        qITest.AddTest(GrqidData);
                    }

                }
                else
                {
                    // Reached when no negotiation phase holds packet 48. The GRQ/cap, GRQ/id and
                    // response results are then never added.
                    NEGOTIATION_PHASE.UpdateTestResult(TestResult.Indeterminate);
                    NEGOTIATION_PHASE.UpdateTestDesc("Could not find GRQ/id packet");
                    qITest.AddTest(NEGOTIATION_PHASE);
                }
            }
            catch (Exception ex)
            {
                // Writes the full exception text to the debug logger, prefixed with the test ID.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateTest()" + ex.ToString());
                QITestResult PTidDataError = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of GRQ/id packet", 5);
                PTidDataError.UpdateTestResult(TestResult.FAIL);
                PTidDataError.UpdateTestDesc("Could not validate the response of GRQ/id packet, Verify the setup and self declaration form and rerun");
                qITest.AddTest(PTidDataError);

            }


            return result;
        }
        /// <summary>
        /// Builds the one-element status message that ExecuteTestcase hands to waitforvalidMsgs.
        /// The element names a general request and the PT identification response decode, and
        /// carries the operator texts for sent and not yet sent.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgs = new List<StatusMessageElement>();
            StatusMessageElement statusMessageIDENT = new StatusMessageElement(MsgType.General_Request, false, 1, MsgDecodedEnum.MSG_PT_IDENTIFICATION_RESPONSE);
            statusMessageIDENT.strReceivedExpData = "Tester sent GRQ/ID data packet.";
            statusMessageIDENT.strNotreceivedExpData = "Tester yet to send GRQ/ID data packet, please adjust the coil!";
            msgs.Add(statusMessageIDENT);
            StatusMessage statusMessage = new StatusMessage(msgs, 1);
            return statusMessage;
        }
    }
}
