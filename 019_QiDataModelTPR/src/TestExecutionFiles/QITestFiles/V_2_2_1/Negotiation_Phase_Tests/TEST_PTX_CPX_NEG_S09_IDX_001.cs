/*
 * Checks that the device answers a general request for identification during negotiation with a
 * correct identification packet. ExecuteTestcase runs the tester on coil 2 starting in the poll
 * phase, waits for a General_Request packet and stores the capture tagged with COIL_2_TX.
 * ValidateSubTest looks for a negotiation phase holding the GRQ/id request (48) and records
 * whether a GRQ/cap request (49) appears. It then finds the reply to GRQ/id and checks that
 * reply's major version, minor version and manufacturer code, the last against the
 * self-declaration form. Each check adds a numbered sub-result to the test result.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Negotiation_Phase_Tests
{
    /// <summary>
    /// The capture that ExecuteTestcase stores is the only input ValidateTest reads.
    /// </summary>
    class TEST_PTX_CPX_NEG_S09_IDX_001 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            
        }

        /// <summary>
        /// Starts the service. Only for a selected test does it start the tester with 31 on coil 2
        /// in the poll phase, run the two user interactions, wait and store the capture.
        /// Stop_Service runs either way, and the method returns false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(31, CoilType.COIL_2_TX, SectionID.Poll_Phase);
                //User Interaction
                ObjComm.Pol_UserInteractions(TestAction.TestStart);
                //User Interaction
                ObjComm.Pol_UserInteractions(TestAction.TestAttempt, CoilType.COIL_2_TX);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is stored together with the coil it was taken on, COIL_2_TX.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.COIL_2_TX));

            }
            ObjComm.Stop_Service(testCase.TestId);

            return status;
        }

        /// <summary>
        /// Only the first capture is validated. When none was stored, the result is NOT_COMPLETE.
        /// </summary>
        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_COMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return status;
        }

        /// <summary>
        /// Sub-results are numbered 2 to 5 and added in that order. A branch that stops early adds
        /// only the ones it reached; for example, a missing negotiation phase adds just sub-result
        /// 2.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;

            try
            {
                var Test2_1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Negotiation phase", 2);
                var Test3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify GRQ/cap packet", 3);
                var Test4 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify GRQ/id packet", 4);
                var Test5 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Response of GRQ/id packet", 5);

                // Searches the capture's phase control for a negotiation phase holding a
                // General_Request decoded as GRQ_DATA_ID_TX with 48. A null result means no such
                // phase was found.
                var negotiationPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_PHASE_NEGO, MsgType.General_Request, 48 
                    , MsgDecodedEnum.GRQ_DATA_ID_TX, false);
                if (negotiationPhase != null)
                {
                    Test2_1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(Test2_1);
                    var grqPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(negotiationPhase.qIMsgs, MsgType.General_Request);
                    // Both lookups search only the negotiation phase's messages for the same
                    // decoded element, using 49 for GRQ/cap and 48 for GRQ/id.
                    var grq_capPacket = ObjComm.objhelper.GetExpectedQIMessage(negotiationPhase.qIMsgs, MsgType.General_Request, MsgDecodedEnum.GRQ_DATA_ID_TX, 49);
                    var grq_idPacket = ObjComm.objhelper.GetExpectedQIMessage(negotiationPhase.qIMsgs, MsgType.General_Request, MsgDecodedEnum.GRQ_DATA_ID_TX, 48);
                    // Here presence is the bad case. A GRQ/cap packet leaves sub-result 3
                    // NOT_COMPLETE with its time and packet index attached, while its absence
                    // passes.
                    if (grq_capPacket != null)
                    {
                        Test3.UpdateTestResult(TestResult.NOT_COMPLETE);
                        Test3.UpdateTestDesc($"GRQ/cap data packet is observed at {StaticHelpers.FormatTime(grq_capPacket.dStartTime, Units.MilliSeconds)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test3, grq_capPacket.GlobalPktIndex, grq_capPacket.dStartTime, grq_capPacket.dStopTime);
                    }
                    else
                    {
                        Test3.UpdateTestResult(TestResult.PASS);
                        Test3.UpdateTestDesc("No GRQ_cap data packet is observed.");
                    }
                    qITest.AddTest(Test3);

                    // A missing GRQ/id packet stops the checks at sub-result 4, so sub-result 5 is
                    // never added.
                    if (grq_idPacket != null)
                    {
                        Test4.UpdateTestDesc($"GRQ/id data packet is observed at {StaticHelpers.FormatTime(grq_idPacket.dStartTime, Units.MilliSeconds)}");
                        Test4.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test4, grq_idPacket.GlobalPktIndex, grq_idPacket.dStartTime, grq_idPacket.dStopTime);
                        qITest.AddTest(Test4);
                        // The reply is searched for in the whole capture,
                        // qIvalidationhelper.qIMsgs, not only in the negotiation phase, starting
                        // from the GRQ/id packet.
                        var packetresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, grq_idPacket, MsgDecodedEnum.MSG_TIMEOUT);

                        if (packetresponse != null)
                        {
                            // Only an Identification reply is inspected field by field. Any other
                            // type fails sub-result 5, and the description names the type that was
                            // seen.
                            if (packetresponse.msgType == MsgType.Identification)
                            {
                                var element = ObjComm.objhelper.GetQIdecodedElement(packetresponse.iMsgElements, MsgDecodedEnum.ID_BYTE_0_MAJOR_VERSION_NR);
                                // Major and minor version are each compared by ParamValue against
                                // 2, while the description prints DecodedVal. Each comparison
                                // calls UpdateTestResult and UpdateTestDesc on the same
                                // sub-result, and the manufacturer-code check below does the same
                                // afterwards.
                                if (element.ParamValue == 2)
                                    Test5.UpdateTestResult(TestResult.PASS);
                                else
                                    Test5.UpdateTestResult(TestResult.FAIL);
                                Test5.UpdateTestDesc("Major version of Power Transmitter identification packet is " + element.DecodedVal.ToString() + " Expected is 2");

                                element = ObjComm.objhelper.GetQIdecodedElement(packetresponse.iMsgElements, MsgDecodedEnum.ID_BYTE_0_MINOR_VERSION_NR);
                                if (element.ParamValue == 2)
                                    Test5.UpdateTestResult(TestResult.PASS);
                                else
                                    Test5.UpdateTestResult(TestResult.FAIL);
                                Test5.UpdateTestDesc("Minor version of Power Transmitter identification packet is " + element.DecodedVal.ToString() + " Expected is 2");

                                // The ID_PTMC element is read from the reply here and compared
                                // once the form value has been parsed.
                                element = ObjComm.objhelper.GetQIdecodedElement(packetresponse.iMsgElements, MsgDecodedEnum.ID_PTMC);
                                // A missing form entry is read as null and so passes the
                                // empty-string test, and the hex parse below then throws into the
                                // catch, which reports Test5 as failed.
                                var esdfValue = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.PTx_Manufacturer_Code, null);
                                if (esdfValue != "")
                                {
                                    // The form value is read as hex after removing "0x": "0x1A2B"
                                    // becomes "1A2B", which parses to 6699, and that number is
                                    // compared with the packet's ParamValue.
                                    int forminValuehex = Convert.ToInt32(esdfValue.Replace("0x", ""), 16);
                                    if (forminValuehex == element.ParamValue)
                                    {
                                        Test5.UpdateTestResult(TestResult.PASS);
                                        Test5.UpdateTestDesc(" Manufacturer code in the Identification data packet and the self declaration form are equal");
                                    }
                                    else
                                    {
                                        Test5.UpdateTestResult(TestResult.FAIL);
                                        Test5.UpdateTestDesc("Manufacturer code in the Identification data packet and the self declaration form are different");
                                    }
                                    // The reply's packet index and times are attached to
                                    // sub-result 5 only when a manufacturer-code comparison has
                                    // actually taken place.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Test5, packetresponse.GlobalPktIndex, packetresponse.dStartTime, packetresponse.dStopTime);
                                }
                                else
                                {
                                    // A form entry that is an empty string gives NOT_COMPLETE
                                    // rather than a failure.
                                    Test5.UpdateTestResult(TestResult.NOT_COMPLETE);
                                    Test5.UpdateTestDesc("PTMC field is empty in SDF, Verify and Rerun testcase");
                                }
                                qITest.AddTest(Test5);
                            }
                            else
                            {
                                Test5.UpdateTestResult(TestResult.FAIL);
                                Test5.UpdateTestDesc($"Observed Response for GRQ PT-ID data packet is {EnumHelper.GetEnumDescription(packetresponse.msgType)}, Expected response is Power Transmitter identification packet");
                                qITest.AddTest(Test5);
                            }
                        }
                        else
                        {
                            // When no reply follows the GRQ/id packet, this is treated as a setup
                            // problem and marked NOT_COMPLETE rather than failed.
                            Test5.UpdateTestResult(TestResult.NOT_COMPLETE);
                            Test5.UpdateTestDesc("No response is logged for GRQ/id packet, Verify the setup and rerun.");
                            qITest.AddTest(Test5);
                        }
                    }
                    else
                    {
                        Test4.UpdateTestResult(TestResult.NOT_COMPLETE);
                        Test4.UpdateTestDesc("Could not find GRQ/id packet");
                        qITest.AddTest(Test4);
                    }

                }
                else
                {
                    // Sub-result 2 is the only one added when the negotiation phase with GRQ/id is
                    // not found.
                    Test2_1.UpdateTestResult(TestResult.NOT_COMPLETE);
                    Test2_1.UpdateTestDesc("Could not find GRQ/id packet");
                    qITest.AddTest(Test2_1);
                }
            }
            catch (Exception exc)
            {
                // Exceptions are logged and add a failed response result after the sub-results
                // added before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestId} --> ValidateTest()" + exc);
                var Test5Error = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Response of GRQ/id packet", 5);
                Test5Error.UpdateTestResult(TestResult.FAIL);
                Test5Error.UpdateTestDesc("Could not validate the response of GRQ/id packet, Verify the setup and self declaration form and rerun");
                qITest.AddTest(Test5Error);
            }
            return status;
        }

        /// <summary>
        /// The wait list names only the General_Request type, a count of 1 and MSG_TIMEOUT; it does
        /// not include the 48 value that ValidateSubTest checks later.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();

            StatusMessageElement grqid = new StatusMessageElement(MsgType.General_Request, false, 1, MsgDecodedEnum.MSG_TIMEOUT);
            grqid.strReceivedExpData = $"Tester sent GRQ/ID data packet.";
            grqid.strNotreceivedExpData = "Tester yet to send GRQ/ID data packet, please adjust the coil!";
            StatusMsgs.Add(grqid);

            return new StatusMessage(StatusMsgs);
        }
    }
}
