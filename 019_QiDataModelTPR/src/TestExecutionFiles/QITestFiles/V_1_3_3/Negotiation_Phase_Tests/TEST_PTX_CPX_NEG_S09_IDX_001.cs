/*
 * Runs and grades a negotiation-phase test in which the tester's GRQ/id request must draw a Power
 * Transmitter identification packet from the device under test. ExecuteTestcase sets up the tool,
 * asks the operator to swap to the Full_SizeA11 coil, waits for messages and stores the capture in
 * qIvalidationhelpers. ValidateTest must run after it, and passes the first stored capture to
 * ValidateSubTest. That method builds a nested result tree covering four checks: the negotiation
 * phase, the absence of GRQ/cap, the presence of GRQ/id, and the version and manufacturer-code
 * fields of the response.
 */
using System;
using System.Collections.Generic;

using TelbeTix;


using PacketModuleLib;
using PelvoTec;

using QiDataModelTPR;
using QiDataResultsModel;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S09_IDX_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Start_Service and Stop_Service bracket the run and both execute even when the case is
        /// not selected. Only a selected case configures the tool, prompts for the coil swap and
        /// records a capture.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool _retVal = false;

            //each testtool configuration instance
            ObjComm.Start_Service(testCase.TestId,null);

            if (testCase.TestResultObject.m_IsSelected)
            {

                //configurations for DUT
                ObjComm.StartTestCase_V_1_3(31, CoilType.Full_SizeA11, SectionID.SPEC_SECTION_9, false, true, null, false);

                // The operator is asked to remove the LPP_Type coil and then place Full_SizeA11,
                // the same coil type passed to StartTestCase_V_1_3 and to the validation helper
                // below.
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.LPP_Type);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.Full_SizeA11);
                // The wait is driven by the single expected QPP element built in AddStatusMsgs;
                // the messages then read by Getupdatedmsgs are what ValidateSubTest later grades.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper is added per selected run, and ValidateTest reads only index 0; if
                // the list is still empty, ValidateTest reports a Warning instead of validating.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.SubTest_03, CoilType.Full_SizeA11));

            }
            //each testtool finish instance
            ObjComm.Stop_Service(testCase.TestId, null);
            return _retVal;
        }
        public override bool ValidateTest()
        {
            bool _retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                _retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Without a capture there is nothing to grade, so the case is marked Warning
                // rather than FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun",-1);
            }
            return _retVal;
        }
        /// <summary>
        /// Adds up to four nested results at levels 2 to 5. Any exception is logged and a failed
        /// level 5 result is added; the results added before it stay in place and the method still
        /// returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _retVal = false;
            try
            {
                // All four result nodes, at levels 2 to 5, are created up front, but each is
                // attached only on a branch that reaches it, so the depth of the tree shows how
                // far validation got.
                QiDataResultsModel.QITestResult tcquestion_results = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation phase", 2);
                QiDataResultsModel.QITestResult qEs = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ/cap packet", 3);
                QiDataResultsModel.QITestResult qESubtestResult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ/id packet", 4);
                QiDataResultsModel.QITestResult qESubSubtestResult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of GRQ/id packet", 5);

                // Finds the Negotiation phase that holds a QPP GRQ packet with the id request. A
                // null here means no such phase was captured, and only the level-2 Warning is
                // added.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.QPPMessage, GRQ.v_1_3.id, MsgDecodedEnum.GRQPacket, false);
                if (qIPhaseControl != null)
                {
                    tcquestion_results.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(tcquestion_results);

                    List<QIMsg> GRQ_Paktes = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControl.qIMsgs, MsgType.QPPMessage);

                    // Both lookups search only this phase's messages, so a GRQ/cap outside the
                    // Negotiation phase does not count here.
                    QIMsg GRQCap = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl.qIMsgs, MsgType.QPPMessage, MsgDecodedEnum.GRQPacket, GRQ.v_1_3.cap);
                    QIMsg GRQID = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl.qIMsgs, MsgType.QPPMessage, MsgDecodedEnum.GRQPacket, GRQ.v_1_3.id);
                    if (GRQCap != null)
                    {
                        // Seeing GRQ/cap is a Warning, not a failure; its packet index and timing
                        // are attached so it can be located in the capture.
                        qEs.UpdateTestResult(TestResult.Warning);
                        qEs.UpdateTestDesc("GRQ/cap data packet is observed at " + AppFrameWork.StaticHelpers.FormatTime(GRQCap.dStartTime), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qEs, GRQCap.GlobalPktIndex, GRQCap.dStartTime, GRQCap.dStopTime);
                    }
                    else
                    {
                        qEs.UpdateTestResult(TestResult.PASS);
                        qEs.UpdateTestDesc("No GRQ_cap data packet is observed.", -1);
                    }
                    qITest.AddTest(qEs);
                    // Without GRQ/id in the phase the tree stops at level 4 with a Warning, and no
                    // level-5 node is added.
                    if (GRQID != null)
                    {
                        qESubtestResult.UpdateTestDesc("GRQ/id data packet is observed at " + AppFrameWork.StaticHelpers.FormatTime(GRQID.dStartTime), -1);
                        qESubtestResult.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qESubtestResult, GRQID.GlobalPktIndex, GRQID.dStartTime, GRQID.dStopTime);
                        qITest.AddTest(qESubtestResult);
                        // The response is searched across the whole capture held by the helper,
                        // not only the phase messages, relative to the GRQID packet.
                        QIMsg qImsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, GRQID, MsgDecodedEnum.PowerTxIDPacket);
                        if (qImsg != null)
                        {
                            // A response of any other message type fails level 5, and its
                            // description names the type that was seen.
                            if (qImsg.msgType == MsgType.PowerTxIDPacket)
                            {
                                 // This assumes the decoder always yields a MajorVersion element.
                                 // If it is null, the exception is caught and a failed result is
                                 // added for this subtest.
                                 QIMsgElement iMsgElement = ObjComm.objhelper.GetQIdecodedElement(qImsg.iMsgElements, MsgDecodedEnum.Major_Version);
                                 // The same level-5 node receives three UpdateTestResult calls in
                                 // turn, one per field: Major_Version must equal 1, Minor_Version
                                 // must equal 3, and the manufacturer code must match the self
                                 // declaration.
                                 if (iMsgElement.ParamValue == 1)
                                     qESubSubtestResult.UpdateTestResult(TestResult.PASS);
                                 else
                                     qESubSubtestResult.UpdateTestResult(TestResult.FAIL);

                                qESubSubtestResult.UpdateTestDesc("Major version of Power Transmitter identification packet is " + iMsgElement.DecodedVal.ToString() +" Expected is 1", -1);

                                iMsgElement = ObjComm.objhelper.GetQIdecodedElement(qImsg.iMsgElements, MsgDecodedEnum.Minor_Version);
                                if (iMsgElement.ParamValue == 3)
                                    qESubSubtestResult.UpdateTestResult(TestResult.PASS);
                                else 
                                    qESubSubtestResult.UpdateTestResult(TestResult.FAIL);

                                qESubSubtestResult.UpdateTestDesc("Minor version of Power Transmitter identification packet is " + iMsgElement.DecodedVal.ToString() + " Expected is 3", -1);

                                iMsgElement = ObjComm.objhelper.GetQIdecodedElement(qImsg.iMsgElements, MsgDecodedEnum.PowerTxManufacturerCode);
                                // PTMC is read as text from the self declaration configuration;
                                // only an empty string takes the Warning branch below.
                                string strProductcode = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.PTMC);
                                if(strProductcode != "")
                                {
                                    // The "0x" prefix is stripped and the rest is parsed as hex,
                                    // so "0x001A" gives 26, which is then compared with the
                                    // decoded ParamValue. Text that is not valid hex makes
                                    // Convert.ToInt32 throw, and the catch block handles it.
                                    int iResult = Convert.ToInt32(strProductcode.Replace("0x", ""), 16);
                                    if (iResult == iMsgElement.ParamValue)
                                    {
                                        qESubSubtestResult.UpdateTestResult(TestResult.PASS);
                                        qESubSubtestResult.UpdateTestDesc(" Manufacturer code in the Identification data packet and the self declaration form are equal", -1);
                                    }
                                    else
                                    {
                                        qESubSubtestResult.UpdateTestResult(TestResult.FAIL);
                                        qESubSubtestResult.UpdateTestDesc("Manufacturer code in the Identification data packet and the self declaration form are different", -1);
                                    }
                                    // The identification packet's index and timing are attached
                                    // only when a comparison was actually made.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qESubSubtestResult, qImsg.GlobalPktIndex, qImsg.dStartTime, qImsg.dStopTime);
                                }
                                else
                                {
                                    qESubSubtestResult.UpdateTestResult(TestResult.Warning);
                                    qESubSubtestResult.UpdateTestDesc("PTMC field is empty in SDF, Verify and Rerun testcase", -1);
                                }
                                
                                

                                // The level-5 node is added once, after all three field checks
                                // have updated it.
                                qITest.AddTest(qESubSubtestResult);
                            }
                            else
                            {
                                qESubSubtestResult.UpdateTestResult(TestResult.FAIL);
                                // GetEnumDescription supplies the readable name of the unexpected
                                // response type for the description.
                                qESubSubtestResult.UpdateTestDesc("Observed Response for GRQ PT-ID data packet is " + qImsg.msgType.GetEnumDescription() +", Expected response is Power Transmitter identification packet", -1);
                                qITest.AddTest(qESubSubtestResult);
                            }
                        }
                        else
                        {
                            // A missing response is treated as a setup problem and marked Warning,
                            // with no packet index or timing.
                            qESubSubtestResult.UpdateTestResult(TestResult.Warning);
                            qESubSubtestResult.UpdateTestDesc("No response is logged for GRQ/id packet, Verify the setup and rerun.", -1);
                            qITest.AddTest(qESubSubtestResult);
                        }

                    }
                    else
                    {
                        qESubtestResult.UpdateTestResult(TestResult.Warning);
                        qESubtestResult.UpdateTestDesc("Could not find GRQ/id packet", -1);
                        qITest.AddTest(qESubtestResult);
                    }
                }
                else
                {
                    tcquestion_results.UpdateTestResult(TestResult.Warning);
                    tcquestion_results.UpdateTestDesc("Could not find GRQ/id packet", -1);
                    qITest.AddTest(tcquestion_results);
                }
            }
            catch (Exception e)
            {
                
                QiDataResultsModel.QITestResult qEErrorResult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of GRQ/id packet", 5);
                qEErrorResult.UpdateTestResult(TestResult.FAIL);
                qEErrorResult.UpdateTestDesc("Could not validate the response of GRQ/id packet, Verify the setup and self declaration form and rerun", -1);
                qITest.AddTest(qEErrorResult);
                // The log entry carries the test id and the exception text.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Host, this.testCase.TestId + " --> " + "ValidateTest()" + e);
            }
            return _retVal;
        }
        /// <summary>
        /// Describes the one message the wait in ExecuteTestcase looks for: a QPP message decoded
        /// as PowerTxIDPacket, with the texts to show when it has or has not arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listelements = new List<StatusMessageElement>();
            StatusMessageElement _message = new StatusMessageElement(MsgType.QPPMessage, false, 1, MsgDecodedEnum.PowerTxIDPacket, null);
            _message.strReceivedExpData = "Tester sent GRQ/ID data packet.";
            _message.strNotreceivedExpData = "Tester yet to send GRQ/ID data packet, please adjust the coil!";
            listelements.Add(_message);

            return new StatusMessage(listelements, 1);
        }
    }
}
