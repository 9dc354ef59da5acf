/*
 * Runs the Qi v1.3.2 PTx scenario selected by BCH_negotiation_illegal_values, captures the
 * traffic, and grades it afterwards. ExecuteTestcase wraps the scenario in Start_Service and
 * Stop_Service, waits for the Charge_Status traffic described by AddStatusMsgs, and appends one
 * capture to qIvalidationhelpers. ValidateTest then grades only the first capture. Grading finds a
 * Negotiation phase and checks the Charge Status payload value, the spacing of consecutive CHS
 * packets, T_terminate after the last CHS packet, and whether an SRQ/GP request still appeared,
 * adding each sub-result to the case's result object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// The constructor never sets testObj, so the testCase setter must be used before
    /// ExecuteTestcase or ValidateTest, because both read its TestId and TestResultObject.
    /// </summary>
    class TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_002 : iTestCase
    {

        #region "Public Members"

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

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #endregion

        #region "Private Members"

        /// <summary>
        /// Obtained through GetTesterCommCfgObject(false) when the object is built; it can be
        /// swapped through ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Begins empty and gains one capture per selected run, but ValidateTest grades only the
        /// entry at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion


        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_002()
        {
            // Get Handle for communication object 
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #region "public MEthods"

        /// <summary>
        /// Execute testcases
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;

            // Start_Service and Stop_Service run whether or not the case is selected; only
            // selected cases start the scenario and store a capture.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, iProtocol.Protocol_1_3_2);

            //TEST: Execute Test Case
            if (testCase.TestResultObject.m_IsSelected)
            {

                List<Byte> sendenum = new List<byte>();
                // The BCH enum value picks this scenario, and its decoded bytes replace the empty
                // list from the line above before being handed to StartTestCase_V_1_3.
                sendenum = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.BCH_negotiation_illegal_values, -1);
                //delete previous selected list
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                //Start the new selected testcase
                ObjComm.StartTestCase_V_1_3(5, CoilType.PTx, SectionID.NegPhase_Sec09, false, false, sendenum, false,-1);

                // This is the same 78-based timing call as in the SS case, but here the CHS packet
                // length is subtracted.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.CHS_Pkt_length);
                ObjComm.Pol_UserInteractions(TestAction.NeedThisCoil, CoilType.PRx, true, true);

                //Start test ends
                ObjComm.Pol_UserInteractions(TestAction.TestDone, CoilType.PTx, true, true);

                // AddStatusMsgs in this class expects a Charge_Status element, so the wait and its
                // prompts concern CHS packets.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is read after the wait and stored as a ComplianceAnalysis helper for
                // the PTx coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ComplianceAnalysis, CoilType.PTx));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());

            // Always false here; the result is recorded through the stored capture and later
            // grading.
            return bRetVal;
        }

        /// <summary>
        /// Validate Testcase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            Boolean bRetVal = false;
            // No stored capture gives comp_risk with a request to check the setup; otherwise only
            // the first capture is graded.
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.comp_risk);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bRetVal;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            // On the full path the sub-results are added in the order 1, 4, 2, 3. Without a CHS
            // packet the order is 2, 3, and without a negotiation phase only 1 is added.
            QITestResult QI_test1 = null, QI_test2 = null, QI_test3 = null, QI_test4 = null;
            double? T_terminate = 0;
            QIPhaseControl qIPhaseControl = null;
            try
            {
                QI_test1 = new QiDataResultsModel.QITestResult("TD_8_3_5 : Verify Charge Status packet", 1);
                QI_test2 = new QiDataResultsModel.QITestResult("TD_8_3_5 : Measure T_terminate", 2);
                QI_test3 = new QiDataResultsModel.QITestResult("TD_8_3_5 : Verify SRQ/GP packet", 3);
                QI_test4 = new QiDataResultsModel.QITestResult("TD_8_3_5 : Verify timing of consecutive CHS packets", 4);
                T_terminate = 0;
                //Negotiation.
                qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0);
                // The CHS packet is looked for in the Negotiation_phase found from index 0. If
                // there is no such phase, only sub-result 1 is reported, as comp_risk.
                if (qIPhaseControl != null)
                {
                    QIMsg qiexpIllegalpackets = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Charge_Status);
                    if (qiexpIllegalpackets != null)
                    {
                        QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qiexpIllegalpackets.iMsgElements, MsgDecodedEnum.ChargeStatus_Data_Val);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QI_test1, qiexpIllegalpackets.GlobalPktIndex, qiexpIllegalpackets.dStartTime, qiexpIllegalpackets.dStopTime);

                        // The pass case needs the decoded ChargeStatus_Data_Val to equal 0x52
                        // exactly, and its description prints ParamValue in hexadecimal.
                        if (qIMsgElement.DecodedVal == 0x52)
                        {
                            QI_test1.UpdateTestResult(TestResult.PASS);
                            QI_test1.UpdateTestDesc("Tester sent Charge status data packet at " + StaticHelpers.FormatTime(qiexpIllegalpackets.dStartTime, Units.SECONDS)
                            + " with payload as 0x" + qIMsgElement.ParamValue.ToString("X"));
                        }
                        else
                        {
                            QI_test1.UpdateTestResult(TestResult.comp_risk);
                            QI_test1.UpdateTestDesc("Tester unable to send Charge status data packet with payload as 0x52.");
                        }
                        qITest.AddTest(QI_test1, true);

                        // The last CHS packet in the phase replaces qiexpIllegalpackets, so the
                        // detach search below starts after the final CHS packet rather than the
                        // one graded in sub-result 1.
                        List<QIMsg> Negotiation_pkt = qIPhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.Charge_Status);
                        if (Negotiation_pkt.Count > 0)
                        {
                            qiexpIllegalpackets = Negotiation_pkt.Last();
                            // Sub-result 4 is anchored to the first CHS packet's index and start
                            // time.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(QI_test4, Negotiation_pkt.First().GlobalPktIndex, Negotiation_pkt.First().dStartTime, Negotiation_pkt.First().dStartTime);
                        }
                        else
                            qiexpIllegalpackets = null;

                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(QI_test4, Negotiation_pkt);
                        // The spacing check runs over all CHS packets of the phase with the
                        // arguments 60 and 20.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(QI_test4, Negotiation_pkt, 60, 20);
                        qITest.AddTest(QI_test4, true);

                        //power trasmission
                        QIPhaseControl qIPhaseControl1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, qIPhaseControl.index, 1);
                        // The Power_transfer_Phase is searched from the negotiation phase's index
                        // with the extra argument 1; when none is found, sub-result 2 is FAIL.
                        if (qIPhaseControl1 != null)
                        {
                            //get first config packet
                            QIMsg qiexp = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 0xFF2 && x.dStartTime > qiexpIllegalpackets.dStartTime);
                            // Both searches take the first match starting after the last CHS
                            // packet. A firmware assertion of raw type 0x1009 wins over a message
                            // of raw type 0xFF2 when choosing how T_terminate is measured.
                            AssersionMsg FW_assersiom = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 0x1009 && x.dStartTime > qiexpIllegalpackets.dStartTime);
                            if (FW_assersiom != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(QI_test2, FW_assersiom, qiexpIllegalpackets, ObjComm.m_MeasurementObj);
                            }
                            else if (qiexp != null)
                            {
                                ObjComm.objhelper.GetT_terminate(QI_test2, qiexp, qiexpIllegalpackets, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                QI_test2.UpdateTestDesc("Could not find detach message after CHS packet, unable to measure T_terminate");
                                QI_test2.UpdateTestResult(TestResult.comp_risk);
                            }
                            // The prior Configuration packet is found backward from the detach
                            // message's index, and is null when there is no detach message.
                            QIMsg qiprevconfigpkt = qiexp == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.Detection_Configuration, 0, qiexp.iMsgInd);
                            // A null on either side makes the gap null, and null > 60 is false.
                            // For example, starts of 80.0 and 15.0 give 65, which exceeds 60 and
                            // marks sub-result 2 comp_risk.
                            T_terminate = qiexp?.dStartTime - qiprevconfigpkt?.dStartTime;
                            if (T_terminate > 60)
                            {
                                QI_test2.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                QI_test2.UpdateTestResult(TestResult.comp_risk);
                                // On this path sub-result 2 is re-anchored to the detach message's
                                // index and start time, with the previous configuration packet's
                                // start as the third value.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QI_test2, qiexp.GlobalPktIndex, qiexp.dStartTime, qiprevconfigpkt.dStartTime);
                            }
                            qITest.AddTest(QI_test2, true);
                        }
                        else
                        {
                            QI_test2.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                            QI_test2.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(QI_test2, true);
                        }
                    }
                    else
                    {
                        // With no CHS packet in the negotiation phase, sub-result 2 carries the
                        // failure and sub-results 1 and 4 are skipped, while the SRQ/GP check
                        // below still runs.
                        QI_test2.UpdateTestDesc("Tester failed to send CHS Packet , Verify the setup and rerun");
                        QI_test2.UpdateTestResult(TestResult.comp_risk);
                        qITest.AddTest(QI_test2, true);
                    }

                    // The scan runs over the whole capture, and the first Gen_Purp packet with
                    // Op_Code 0x01 ends it.
                    List<QIMsg> listOfPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.Gen_Purp);
                    QIMsg qIgenmsgs = null;
                    foreach (var qIgenpkt in listOfPackets)
                    {
                        QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIgenpkt.iMsgElements, MsgDecodedEnum.Op_Code);
                        if (qIMsgElement.DecodedVal == 0x01)
                        {
                            qIgenmsgs = qIgenpkt;
                            QI_test3.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(qIgenmsgs.dStartTime, Units.SECONDS));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(QI_test3, qIgenpkt.GlobalPktIndex, qIgenpkt.dStartTime, qIgenpkt.dStartTime);
                            break;
                        }
                    }

                    // An SRQ/GP request found here means the CHS packet did not replace it, so
                    // sub-result 3 is comp_risk; none found is PASS.
                    if (qIgenmsgs != null)
                        QI_test3.UpdateTestResult(TestResult.comp_risk);
                    else
                    {
                        QI_test3.UpdateTestResult(TestResult.PASS);
                        QI_test3.UpdateTestDesc("SRQ/GP packet is replaced with CHS packet");
                    }
                    qITest.AddTest(QI_test3, true);
                }
                else
                {
                    // Reached only when no Negotiation_phase exists; the remaining sub-results are
                    // not added.
                    QI_test1.UpdateTestResult(TestResult.comp_risk);
                    QI_test1.UpdateTestDesc("Tester unable to send CHS data packet in place of SRQ packet");
                    qITest.AddTest(QI_test1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and not rethrown, so qITest keeps
                // whatever sub-results were added before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Relay_Errors, testCase.TestId.ToString()+ "--> ValidateTest()" + ex.ToString());
            }
            return bRetVal;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsg = new List<StatusMessageElement>();
            // One expected Charge_Status element decoded via In_Band, with a message for received
            // and one asking the user to adjust the coil while it is not yet seen.
            StatusMessageElement smg1 = new StatusMessageElement(MsgType.Charge_Status, false, 1, MsgDecodedEnum.In_Band)
            {
                strReceivedExpData = String.Format("Tester sent CHS data packet."),
                strNotreceivedExpData = String.Format("Tester yet to send CHS data packet, please adjust the coil!"),
            };
            statusMsg.Add(smg1);

            return new StatusMessage(statusMsg, 1);
        }


        #endregion
    }
}
