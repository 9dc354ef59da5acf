/*
 * Runs one tester scenario and then grades the packets it captured. ExecuteTestcase starts the
 * service and, if the test is selected, starts tester action TA_29 with extra test-case bytes,
 * runs the user interactions, waits for the status conditions built by AddStatusMsgs, and stores
 * the captured messages as one QIvalidationhelper. ValidateTest grades only the first stored
 * helper. It finds the power transfer phase, checks the negotiation packet inserted in the Phase_4
 * before it, collects RP packets whose decoded option is 1, and checks each packet's response,
 * adding every outcome as a subtest of the test's result object. Both public bool methods return
 * false on every path.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Test Case       : TD_8_4_30_TEST_PTX_CPX_POW_S13_RP1_001
    /// Description     : Verify Timing between Negotiation Request Packets - Data message is sent
    /// Reference Req ID: S13_RP1_9
    /// </summary>
    internal class TD_8_4_30_TEST_PTX_CPX_POW_S13_RP1_001 : iTestCase
    {
        /// <summary>
        /// This property will give the required informtion about the testcase
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Property for accessing QI standards
        /// </summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// This object contains updated test case information and result of the test
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Set testcase object
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Set communication object
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Get updated valdation helper
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_30_TEST_PTX_CPX_POW_S13_RP1_001()
        {
            // The list starts empty, so ValidateTest's Count check sees zero until ExecuteTestcase
            // adds a helper.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// This function performs the following actions
        /// 1. Load the BPP and Rx/Id packets
        /// 3. Fetch and ready the MsgID and delay timings.
        /// 5. Wait for new packets to arrive for a specific time only.
        /// 6. Wait for completed or failed message from DataModel
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // Start_Service runs before the selection check and Stop_Service runs after it, so the
            // service is started and stopped even for an unselected test. In that case no helper
            // is added, and ValidateTest later reports Error.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> AdditionalTestCases = new List<byte>();
                // The list returned here replaces the empty one created above, and two more bytes
                // are then appended: the value 3 and the Dont_Use_Default_Values flag cast to int.
                AdditionalTestCases = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.S13_RP1_TD8_4_30);
                AdditionalTestCases.Add(3);
                AdditionalTestCases.Add((int)(ExecutionFlags.Dont_Use_Default_Values));
                ObjComm.StartTestCase_V_1_3((int)TestAction.TA_29, CoilType.Tx6, SectionID.QA_S11, true, true, AdditionalTestCases, false, -1, true);
                ObjComm.Pol_UserInteractions(TestAction.TA_2, CoilType.Tx11, true);
                ObjComm.Pol_UserInteractions(TestAction.TA_1, CoilType.Tx6, true);
                // Blocks until the conditions from AddStatusMsgs are met or the two-minute delay
                // parameter runs out, so Getupdatedmsgs below reads whatever was captured by then.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Exactly one helper is added per run, tagged as the main result for the Tx6 coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Main_TestResult,CoilType.Tx6));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }

        /// <summary>
        /// This function validate the logged messages according to testcase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            // Only element 0 is graded, even if more helpers are present.
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's own current TestResult back into UpdateTestResult
                // after the subtests have been added by the overload.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase never ran or the test was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bRetVal;
        }

        /// <summary>
        /// This function validate the logged messages according to testcase
        /// 2. Select the correct message/packet, which we want to validate.
        /// 3. Update the results/modify the test description w.r.t. testcase.
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                // Subtests 1 to 4 cover phase entry, RP/1 presence, RP/1 responses and the
                // inserted packet. Subtest 3 is recreated for each packet further down.
                QITestResult Power_Transfer_Phase = new QITestResult("TD_8_4_30 : Verify Power Transfer Phase", 1);
                QITestResult Verify_RP1_Packets = new QITestResult("TD_8_4_30 : Verify RP/1 packets", 2);
                QITestResult Verify_RP1_Responses_FOD = new QITestResult("TD_8_4_30 : Verify Responses of RP/1 packets", 3);
                QITestResult Inserted_Packet = new QITestResult("TD_8_4_30 : Verify Inserted packet", 4);


                // A null result means no matching Phase_5 was found. Validation then reports only
                // the Error for subtest 1, in the else branch at the end.
                QIPhaseControl PTx_Siq = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Phase_5, 0, 4);

                if (PTx_Siq != null)
                {
                    // The pass on phase entry gets no description; only the failure branch sets
                    // one.
                    Power_Transfer_Phase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(Power_Transfer_Phase, true);

                    // Looks for the Phase_4 that comes before the found phase's index. When called
                    // from ValidateTest(), qIvalidationhelpers[0] is the same helper as the
                    // parameter.
                    QIPhaseControl Negotiation_Phase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Phase_4, PTx_Siq.index);
                    if (Negotiation_Phase != null)
                    {
                        // Select first SRQ/RPR packet in Phase 4
                        QIMsg NegoRQ_RPR = ObjComm.objhelper.GetExpectedQIMessage(Negotiation_Phase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.Decoded_SM_Type, (int)MsgSMTypeEnum.MsgSMType_Negotiation_Request_RPR);
                        if (NegoRQ_RPR != null)
                        {
                            // Select last SRQ/fsk packet in Phase 4
                            QIMsg SRQ_FSK = ObjComm.objhelper.GetExpectedQIMessage(Negotiation_Phase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.Decoded_SM_Type, (int)MsgSMTypeEnum.Negotiation_Request);
                            if (SRQ_FSK != null)
                            {
                                // Fills Inserted_Packet from the SRQ/fsk packet before the
                                // response check, which then sets a result and description on the
                                // same subtest.
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(Inserted_Packet, SRQ_FSK, 3);
                                QIMsg Response = ObjComm.objhelper.GetQImessageResponse(Negotiation_Phase.qIMsgs, SRQ_FSK, MsgDecodedEnum.Response);
                                if (Response != null)
                                {
                                    // Only a NAK_PCH response passes; any other response type, ACK
                                    // included, is an Error.
                                    if (Response.msgType == MsgType.MsgType_Data_NAK_PCH)
                                        Inserted_Packet.UpdateTestResult(TestResult.PASS);
                                    else
                                        Inserted_Packet.UpdateTestResult(TestResult.Error);
                                    Inserted_Packet.UpdateTestDesc($"Received {Response.msgType} response for SRQ/fsk packet at {StaticHelpers.FormatTime(Response.dStartTime, Units.MILLI)}");
                                }
                                else
                                {
                                    Inserted_Packet.UpdateTestDesc($"No response received for SRQ/fsk data packet");
                                    Inserted_Packet.UpdateTestResult(TestResult.Error);
                                }
                                // Each branch from here up to the Phase_4 lookup adds
                                // Inserted_Packet exactly once, so subtest 4 is reported whenever
                                // Phase_5 was found.
                                qITest.AddTest(Inserted_Packet, true);
                            }
                            else
                            {
                                Inserted_Packet.UpdateTestResult(TestResult.Error);
                                Inserted_Packet.UpdateTestDesc("Tester failed to send SRQ/fsk packet");
                                qITest.AddTest(Inserted_Packet, true);
                            }
                        }
                        else
                        {
                            Inserted_Packet.UpdateTestResult(TestResult.Error);
                            Inserted_Packet.UpdateTestDesc("Tester failed to send SRQ/rpr packet");
                            qITest.AddTest(Inserted_Packet, true);
                        }
                    }
                    else
                    {
                        Inserted_Packet.UpdateTestResult(TestResult.Error);
                        Inserted_Packet.UpdateTestDesc($"BSUT failed to enter Negotiation phase");
                        qITest.AddTest(Inserted_Packet, true);
                    }

                    List<QIMsg> RP1_Packets = new List<QIMsg>();
                    // Only packets inside the power transfer phase are considered. Each one is
                    // kept when its decoded option equals 1. For example, options 0, 1, 1 keep two
                    // packets, which gives PASS and "Tester sent 2 RP/1 packets".
                    List<QIMsg> similarPacketsInPhase = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PTx_Siq.qIMsgs, MsgType.Data_RP0_RP1);
                    foreach (var item in similarPacketsInPhase)
                    {
                        QIMsgElement decodedValue = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.Decoded_Option);
                        if (decodedValue.DecodedVal == 1)
                            RP1_Packets.Add(item);
                    }
                    if (RP1_Packets.Count >= 1)
                        Verify_RP1_Packets.UpdateTestResult(TestResult.PASS);
                    else
                        Verify_RP1_Packets.UpdateTestResult(TestResult.Error);
                    Verify_RP1_Packets.UpdateTestDesc("Tester sent " + RP1_Packets.Count + " RP/1 packets");
                    // The guard is needed because First() throws on an empty list. The timing
                    // mapping points at the first RP/1 packet only.
                    if (RP1_Packets.Count >= 1)
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_RP1_Packets, RP1_Packets.First().GlobalPktIndex, RP1_Packets.First().dStartTime, RP1_Packets.First().dStopTime);
                    qITest.AddTest(Verify_RP1_Packets, true);

                    // Responses are checked only when at least one RP/1 packet was found.
                    if (Verify_RP1_Packets.TestResult == TestResult.PASS)
                    {
                        foreach (var item in RP1_Packets)
                        {
                            // The response is searched in all messages of the helper, not only in
                            // the power transfer phase, so a reply logged after that phase can
                            // still match.
                            QIMsg Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, item, MsgDecodedEnum.Response);
                            // A fresh result is built for each packet and added below under the
                            // same name and index 3. Three RP/1 packets therefore produce three
                            // separate subtests.
                            Verify_RP1_Responses_FOD = new QITestResult("TD_8_4_30 : Verify Responses of RP/1 packets", 3);
                            if (Response != null)
                            {
                                // NAK on either channel passes, and ACK on either channel is only
                                // informational. Any other type sets no result, but still gets a
                                // description and a timing mapping.
                                if (Response.msgType == MsgType.MsgType_Data_NAK_PCH || Response.msgType == MsgType.MsgType_Data_NAK_CH)
                                    Verify_RP1_Responses_FOD.UpdateTestResult(TestResult.PASS);
                                else if (Response.msgType == MsgType.MsgType_Data_ACK_PCH || Response.msgType == MsgType.MsgType_Data_ACK_CH)
                                    Verify_RP1_Responses_FOD.UpdateTestResult(TestResult.Info);
                                Verify_RP1_Responses_FOD.UpdateTestDesc($"Response observed for RP/1 packet at {StaticHelpers.FormatTime(item.dStartTime, Units.MILLI)} is {Response.msgType}");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_RP1_Responses_FOD, Response.GlobalPktIndex, Response.dStartTime, Response.dStopTime);
                            }
                            else
                            {
                                Verify_RP1_Responses_FOD.UpdateTestResult(TestResult.Error);
                                Verify_RP1_Responses_FOD.UpdateTestDesc($"No response observed for RP/1 packet at {StaticHelpers.FormatTime(item.dStartTime, Units.MILLI)}");
                            }
                            qITest.AddTest(Verify_RP1_Responses_FOD, true);
                        }
                    }
                }
                else
                {
                    Power_Transfer_Phase.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase");
                    Power_Transfer_Phase.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(Power_Transfer_Phase, true);
                }
            }

            catch (Exception ex)     // This is the fundamental catch block for collecting first chance exceptions in the application.
            {
                // Any exception thrown during validation ends it here. The exception is only
                // logged with the test id, and subtests added before it stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }
            return bRetVal;
        }
        /// <summary>
        /// Builds the conditions that waitforvalidMsgs waits for: first a Power_Control_Error
        /// packet, then an RP packet with decoded option 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Elements = new List<StatusMessageElement>();
            StatusMessageElement LoadCondition1 = new StatusMessageElement(MsgType.Power_Control_Error, false, 1);
            LoadCondition1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            LoadCondition1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            Elements.Add(LoadCondition1);
            
            // Filters on Decoded_Option equal to 1, the same test ValidateTest uses to pick RP/1
            // packets, so the wait and the grading select the same packets.
            StatusMessageElement LoadCondition2 = new StatusMessageElement(MsgType.Data_RP0_RP1, false, 2, MsgDecodedEnum.Decoded_Option, 1);
            LoadCondition2.strReceivedExpData = "Tester sent RP/1 data packet.";
            LoadCondition2.strNotreceivedExpData = "Tester yet to send RP/1 data packet, please adjust the coil!";
            Elements.Add(LoadCondition2);
            return new StatusMessage(Elements, 2);
        }
    }
}
