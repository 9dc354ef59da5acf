/*
 * Drives one tester run and then grades the captured Qi message log in up to three sub-results.
 * ExecuteTestcase starts the service and, if the test is selected, sends test data to the tester,
 * prompts the operator to set up the coils, waits for the status messages built by AddStatusMsgs,
 * and stores the captured messages as one QIvalidationhelper. ValidateTest() reads that stored
 * helper, so it must run after ExecuteTestcase; with nothing stored it records a fail. The
 * overload finds the start of power transfer and searches back from it for a second phase. It
 * checks the specific request packets there and their response, then measures response times for
 * charge-status packets grouped by their Power_Transfer_Mode value of 0, 1 or 2.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    class TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_019 : iTestCase
    {


        #region members

        /// <summary>
        /// Shared tester communication object, fetched in the constructor through
        /// GetTesterCommCfgObject; every tester call and message lookup goes through it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Supplies TestId for the service calls and the TestResultObject that ValidateTest fills.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets: ExecuteTestcase appends to it and ValidateTest reads only index
        /// 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;




        #endregion


        #region properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }

            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
        }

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




        #endregion

        #region Constructor
        /// <summary>
        /// Creates the helper list here so ExecuteTestcase can append to it without a null check.
        /// </summary>
        public TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_019()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }
        #endregion

        #region methods

        public bool ExecuteTestcase()
        {

            bool bRetVal = false;
            // Start_Service runs before the selection check, so the Stop_Service call below pairs
            // with it whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Test data starts from the decoded FODFilterCheck entry, and the two bytes below
                // are appended after it in this order.
                List<byte> TestData = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.FODFilterCheck);
                TestData.Add(0x03);
                TestData.Add(0x10);
                ObjComm.StartTestCase_V_1_3(32, CoilType.RefCoil, SectionID.S4, false, true, TestData, false, -1);
                // Operator prompts run in order: place the device on the common coil, then change
                // to the reference coil.
                ObjComm.Pol_UserInteractions(TestAction.DUT_ON_COIL, CoilType.CommonCoil);
                ObjComm.Pol_UserInteractions(TestAction.CHANGE_COIL, CoilType.RefCoil);
              

                // Blocks until the status messages from AddStatusMsgs are seen or the three-minute
                // delay from QITimingParameters runs out.
                ObjComm.waitforvalidMsgs(10,ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());



                // Snapshot of the messages captured after the wait, tagged as the TIM subtest on
                // the reference coil; this is the helper ValidateTest later reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.SubTest_TIM, CoilType.RefCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }



        public bool ValidateTest()
        {
            bool bRetVal = false;



            // With no captured set, the overload is skipped and a fail with a rerun hint is
            // recorded instead.
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's current TestResult back through UpdateTestResult after the
                // overload has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }


            return bRetVal;
        }

        /// <summary>
        /// TD_8_4_33 : Verify Power Transfer Phase
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;

            try
            {
                // Each sub-result reaches qITest only on the paths that call AddTest; QITest2 is
                // added only when the second phase is found.
                QITestResult QITest = new QITestResult("TD_8_4_33 : Verify Power Transfer Phase",
                  1);
                QITestResult QITest2 = new QITestResult("TD_8_4_33 : Verify Response of RP packets",
                    2);
                QITestResult QITest3 = new QITestResult("TD_8_4_33 : Verify inserted SRQ/fsk data packet",
                    3);

                // Looks up the start-of-power-transfer phase with Charge_Status as the expected
                // message type; null means the phase was never reached.
                AppFrameWork.QIPhaseControl PTPhaseStart = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                    Phase_Type.Phase_StartofPowerTransfer, 0, 0, MsgType.Charge_Status);
                if (PTPhaseStart != null)
                {
                    QITest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(QITest, true);

                    // Searches back from PTPhaseStart.index for a Phase_EndofPowerTransfer phase;
                    // its messages are where the specific request packets are looked for.
                    AppFrameWork.QIPhaseControl NegotiationtPhaseStart = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl,
                        Phase_Type.Phase_EndofPowerTransfer, PTPhaseStart.index);


                    if (NegotiationtPhaseStart != null)
                    {
                        // verify presence of SRQ/fsk
                        var SRQpacket = ObjComm.objhelper.GetExpectedQIMessage(NegotiationtPhaseStart.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_REQUEST_ID, 2);

                        if (SRQpacket != null)
                        {

                            var SRQfskpacket = ObjComm.objhelper.GetExpectedQIMessage(NegotiationtPhaseStart.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_REQUEST_ID, 3);
                            if (SRQfskpacket != null)
                            {
                                // VerifySpecificRequest_V2_0 writes into QITest3 first, and the
                                // response check below then updates the same result.
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(QITest3, SRQfskpacket, 3, -1, 2);
                                var Responsepacket = ObjComm.objhelper.GetQImessageResponse(NegotiationtPhaseStart.qIMsgs, SRQfskpacket, MsgDecodedEnum.Response_Request_ID);
                                if (Responsepacket != null)
                                {
                                    // Only a NAK response to the value-3 request passes; any other
                                    // response type fails.
                                    if (Responsepacket.msgType == MsgType.NAK)
                                        QITest3.UpdateTestResult(TestResult.PASS);
                                    else
                                        QITest3.UpdateTestResult(TestResult.FAIL);

                                    QITest3.UpdateTestDesc($"Received {Responsepacket.msgType} response for SRQ/fsk packet at {StaticHelpers.FormatTime(Responsepacket.dStartTime, Units.unit_ms)}");
                                }
                                else
                                {
                                    QITest3.UpdateTestDesc("No response received for SRQ/fsk data packet");
                                    QITest3.UpdateTestResult(TestResult.FAIL);
                                }
                                qITest.AddTest(QITest3, true);

                            }
                            else
                            {
                                QITest3.UpdateTestResult(TestResult.FAIL);
                                QITest3.UpdateTestDesc("Tester failed to send SRQ/fsk packet");
                                qITest.AddTest(QITest3, true);
                            }

                        }
                        else
                        {
                            QITest3.UpdateTestResult(TestResult.FAIL);
                            QITest3.UpdateTestDesc("Tester failed to send SRQ/rpr packet");
                            qITest.AddTest(QITest3, true);
                        }
                        // Charge_Status packets from the start-of-power-transfer phase; only these
                        // are scanned for mode 0 below.
                        var ListOfSRQfskpackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PTPhaseStart.qIMsgs, MsgType.Charge_Status);
                        // Searches back from the same index for a Power_transfer_Phase; its
                        // Charge_Status packets are scanned for modes 1 and 2.
                        var PowerTransferPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, PTPhaseStart.index);

                        var ListOfSRQPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PowerTransferPhase.qIMsgs, MsgType.Charge_Status);





                        // Each inner list is a pair: the charge-status packet at index 0 and its
                        // response at index 1. A pair is added only when a response is found, so
                        // index 1 is set in every stored pair.
                        List<List<QIMsg>> PositiveSRQRPs = new List<List<QIMsg>>();
                        List<List<QIMsg>> NegativeSRQRPs = new List<List<QIMsg>>();
                        List<List<QIMsg>> NeutralSRQRPs = new List<List<QIMsg>>();


                        foreach (var SRQFSKPacket in ListOfSRQfskpackets)
                        {
                            List<QIMsg> PosSRQRPPair = new List<QIMsg>();

                            var SRQPacketId = ObjComm.objhelper.GetQIdecodedElement(SRQFSKPacket.iMsgElements, MsgDecodedEnum.Power_Transfer_Mode);
                            // Keeps only packets whose Power_Transfer_Mode decodes to 0; a packet
                            // with no response is dropped and not counted.
                            if (SRQPacketId.DecodedVal == 0)
                            {
                                var responsepkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SRQFSKPacket, MsgDecodedEnum.Response_Request_ID);
                                if (responsepkt != null)
                                {
                                    PosSRQRPPair.Add(SRQFSKPacket);
                                    PosSRQRPPair.Add(responsepkt);
                                    PositiveSRQRPs.Add(PosSRQRPPair);
                                    PosSRQRPPair = new List<QIMsg>();
                                }
                            }


                        }

                        foreach (var SRQPacket in ListOfSRQPackets)
                        {
                            var SRQPacketId = ObjComm.objhelper.GetQIdecodedElement(SRQPacket.iMsgElements, MsgDecodedEnum.Power_Transfer_Mode);
                            // Same pairing as above, but for mode 1 packets from the power
                            // transfer phase list.
                            if (SRQPacketId.DecodedVal == 1)
                            {
                                List<QIMsg> NegSRQRPPair = new List<QIMsg>();

                                var responsepkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SRQPacket, MsgDecodedEnum.Response_Request_ID);
                                if (responsepkt != null)
                                {
                                    NegSRQRPPair.Add(SRQPacket);
                                    NegSRQRPPair.Add(responsepkt);
                                    NegativeSRQRPs.Add(NegSRQRPPair);
                                    NegSRQRPPair = new List<QIMsg>();
                                }
                            }


                        }


                        foreach (var SRQPacket in ListOfSRQPackets)
                        {
                            var SRQPacketId = ObjComm.objhelper.GetQIdecodedElement(SRQPacket.iMsgElements, MsgDecodedEnum.Power_Transfer_Mode);
                            // Same pairing again, for mode 2 packets from the same list.
                            if (SRQPacketId.DecodedVal == 2)
                            {
                                List<QIMsg> NeutralSRQRPPair = new List<QIMsg>();

                                var responsepkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SRQPacket, MsgDecodedEnum.Response_Request_ID);
                                if (responsepkt != null)
                                {
                                    NeutralSRQRPPair.Add(SRQPacket);
                                    NeutralSRQRPPair.Add(responsepkt);
                                    NeutralSRQRPs.Add(NeutralSRQRPPair);
                                    NeutralSRQRPPair = new List<QIMsg>();
                                }
                            }


                        }







                        // Supplies t_Response_min and t_Response_max, the window each measured
                        // response time is checked against.
                        QIProtocolTimeParams ProtocolParams = new QIProtocolTimeParams();

                        // Reused by every block below; each block overwrites it before use.
                        double resp = 0;

                        if (PositiveSRQRPs.Count > 0)
                        {
                            var correpondingresp = PositiveSRQRPs[0][1];
                            if (correpondingresp != null)
                            {
                                // Response time is measured from the end of the request to the
                                // start of its response; a request stopping at 100 with a response
                                // starting at 103 gives 3.
                                resp = correpondingresp.dStartTime - PositiveSRQRPs[0][0].dStopTime;
                                // A time outside the min/max window gives Warning, not FAIL; FAIL
                                // is kept for a missing packet or response.
                                if (resp <= ProtocolParams.t_Response_max && resp >= ProtocolParams.t_Response_min)
                                    QITest2.UpdateTestResult(TestResult.PASS);
                                else
                                    QITest2.UpdateTestResult(TestResult.Warning);

                                QITest2.UpdateTestDesc("Measured Tresponse for RP/0 packet is " + StaticHelpers.FormatTime(resp, Units.unit_ms) + " at " +
                                StaticHelpers.FormatTime(PositiveSRQRPs[0][0].dStopTime, Units.unit_ms));
                                QITest2.UpdateTestDesc("Response received for RP/0 packet is " + correpondingresp.msgType.ToString()
                                    + " at " + StaticHelpers.FormatTime(correpondingresp.dStartTime, Units.unit_ms));
                                // Links QITest2 to the response packet's global index and timing.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QITest2, correpondingresp.GlobalPktIndex, correpondingresp.dStartTime, correpondingresp.dStopTime);

                            }
                            else
                            {
                                QITest2.UpdateTestResult(TestResult.FAIL);
                                QITest2.UpdateTestDesc("No response received for RP/0 packet at " + StaticHelpers.FormatTime(PositiveSRQRPs[0][0].dStartTime, Units.unit_ms));

                            }

                        }

                        else
                        {
                            QITest2.UpdateTestResult(TestResult.FAIL);
                            QITest2.UpdateTestDesc("No RP/0 packet is sent .");

                        }

                        // QITest2 gets successive UpdateTestResult calls from each of these
                        // blocks; how they combine is left to QITestResult.
                        if (NegativeSRQRPs.Count > 0)
                        {
                            var correpondingresp = NegativeSRQRPs[0][1];
                            if (correpondingresp != null)
                            {
                                resp = correpondingresp.dStartTime - NegativeSRQRPs[0][0].dStopTime;
                                if (resp <= ProtocolParams.t_Response_max && resp >= ProtocolParams.t_Response_min)
                                    QITest2.UpdateTestResult(TestResult.PASS);
                                else
                                    QITest2.UpdateTestResult(TestResult.Warning);

                                QITest2.UpdateTestDesc("Measured response for RP/1 packet is " + StaticHelpers.FormatTime(resp, Units.unit_ms) + " at " +
                                StaticHelpers.FormatTime(NegativeSRQRPs[0][0].dStopTime, Units.unit_ms));

                                QITest2.UpdateTestDesc("Response received for RP/1 packet is " + correpondingresp.msgType.ToString()
                                    + " at " + StaticHelpers.FormatTime(correpondingresp.dStartTime, Units.unit_ms));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QITest2, correpondingresp.GlobalPktIndex, correpondingresp.dStartTime, correpondingresp.dStopTime);
                            }
                            else
                            {
                                QITest2.UpdateTestResult(TestResult.FAIL);
                                QITest2.UpdateTestDesc("No response received for RP/1 packet at " + StaticHelpers.FormatTime(NegativeSRQRPs[0][0].dStartTime, Units.unit_ms));

                            }

                        }

                        else
                        {
                            QITest2.UpdateTestResult(TestResult.FAIL);
                            QITest2.UpdateTestDesc("No RP/1 packet is sent .");

                        }

                        if (NeutralSRQRPs.Count > 0)
                        {
                            var correpondingresp = NeutralSRQRPs[0][1];
                            if (correpondingresp != null)
                            {
                                resp = correpondingresp.dStartTime - NeutralSRQRPs[0][0].dStopTime;
                                if (resp <= ProtocolParams.t_Response_max && resp >= ProtocolParams.t_Response_min)
                                    QITest2.UpdateTestResult(TestResult.PASS);
                                else
                                    QITest2.UpdateTestResult(TestResult.Warning);

                                QITest2.UpdateTestDesc("Measured response for RP/2 packet is " + StaticHelpers.FormatTime(resp, Units.unit_ms) + " at " +
                                StaticHelpers.FormatTime(NeutralSRQRPs[0][0].dStopTime, Units.unit_ms));
                                QITest2.UpdateTestDesc("Response received for RP/2 packet is " + correpondingresp.msgType.ToString()
                                    + " at " + StaticHelpers.FormatTime(correpondingresp.dStartTime, Units.unit_ms));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QITest2, correpondingresp.GlobalPktIndex, correpondingresp.dStartTime, correpondingresp.dStopTime);
                            }
                            else
                            {
                                QITest2.UpdateTestResult(TestResult.FAIL);
                                QITest2.UpdateTestDesc("No response received for RP/2 packet at " + StaticHelpers.FormatTime(NeutralSRQRPs[0][0].dStartTime, Units.unit_ms));

                            }

                        }
                        else
                        {
                            QITest2.UpdateTestResult(TestResult.FAIL);
                            QITest2.UpdateTestDesc("No RP/2 packet is sent .");
                        }


                        // Picks a second pair, preferring mode 1, then mode 2, then mode 0. For
                        // example, one mode 1 pair and two mode 2 pairs select NeutralSRQRPs[1];
                        // if no group has two pairs, the empty list leads to FAIL.
                        var CopyOfSRQRPs = NegativeSRQRPs.Count > 1 ? NegativeSRQRPs[1] : NeutralSRQRPs.Count > 1 ? NeutralSRQRPs[1] : PositiveSRQRPs.Count > 1 ? PositiveSRQRPs[1] : new List<QIMsg>();

                        if (CopyOfSRQRPs.Count > 0)
                        {
                            var correpondingresp = CopyOfSRQRPs[1];
                            if (correpondingresp != null)
                            {
                                resp = correpondingresp.dStartTime - CopyOfSRQRPs[0].dStopTime;
                                if (resp <= ProtocolParams.t_Response_max && resp >= ProtocolParams.t_Response_min)
                                    QITest2.UpdateTestResult(TestResult.PASS);
                                else
                                    QITest2.UpdateTestResult(TestResult.Warning);

                                QITest2.UpdateTestDesc("Measured response for RP/2 packet is " + StaticHelpers.FormatTime(resp, Units.unit_ms) + " at " +
                                StaticHelpers.FormatTime(CopyOfSRQRPs[0].dStopTime, Units.unit_ms));
                                QITest2.UpdateTestDesc("Response received for RP/2 packet is " + correpondingresp.msgType.ToString() + " at " +
                                    StaticHelpers.FormatTime(correpondingresp.dStartTime, Units.unit_ms));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QITest2, correpondingresp.GlobalPktIndex, correpondingresp.dStartTime, correpondingresp.dStopTime);
                            }
                            else
                            {
                                QITest2.UpdateTestResult(TestResult.FAIL);
                                QITest2.UpdateTestDesc("No response received for RP/2 packet at " + StaticHelpers.FormatTime(CopyOfSRQRPs[0].dStartTime, Units.unit_ms));

                            }

                        }
                        else
                        {
                            QITest2.UpdateTestResult(TestResult.FAIL);
                            QITest2.UpdateTestDesc("No RP/2 packet is sent .");
                        }
                        // QITest2 is added once, after all four timing checks have written into
                        // it.
                        qITest.AddTest(QITest2, true);

                    }
                    else
                    {
                        // When the second phase is missing, the failure is reported through
                        // QITest3, and no timing checks run.
                        QITest3.UpdateTestResult(TestResult.FAIL);
                        QITest3.UpdateTestDesc("BSUT failed to enter Negotiation phase");

                        qITest.AddTest(QITest3, true);
                    }

                }

                else
                {
                    // Without a power transfer start, only QITest is added, carrying the fail and
                    // this description.
                    QITest.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase with atleast 1 RP/0 packet..");
                    QITest.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(QITest, true);

                }




            }
            catch (Exception ex)
            {
                // An exception is only logged; sub-results added before it stay on qITest, and
                // later ones are never added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + $"--> ValidateTest()" + ex);
            }




            return bRetVal;
        }

        /// <summary>
        /// Builds the expected status messages that waitforvalidMsgs watches for: a FOD_Status
        /// entry and a Specific_Request entry, each with the texts the operator sees once it is
        /// received or while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> status = new List<StatusMessageElement>();

            StatusMessageElement stsPwrTx = new StatusMessageElement(MsgType.FOD_Status, false, 1, MsgDecodedEnum.Response_Request_ID);
            stsPwrTx.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            stsPwrTx.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            status.Add(stsPwrTx);

            StatusMessageElement stsNeg = new StatusMessageElement(MsgType.Specific_Request, false, 2, MsgDecodedEnum.Response_Request_ID);
            stsNeg.strReceivedExpData = "Tester sent SRQ data packet.";
            stsNeg.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            status.Add(stsNeg);




            return new StatusMessage(status, 2);
        }


        #endregion
    }
}
