/*
 * Runs a Qi v1.3.2 tester scenario on the PTx coil, started with the
 * BSH_negotiation_illegal_values enum, then grades the message traffic it captures.
 * ExecuteTestcase opens a service session for the test id, starts the scenario, waits for messages
 * and appends the capture as one QIvalidationhelper to qIvalidationhelpers. ValidateTest must run
 * afterwards and reads only the first stored capture. Grading builds four sub-results: the value
 * of the Signal Strength packet, T_terminate, whether an SRQ/GP request still appeared, and the
 * spacing of consecutive SS packets. Each sub-result is added to the case's result object. The
 * shared QI_TesterCommCfg object supplies both the tester commands and the analysis helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testObj stays null until the testCase setter is used, and both ExecuteTestcase and
    /// ValidateTest dereference it, so it must be assigned before either is called.
    /// </summary>
    class TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_001 : iTestCase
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
        /// Filled by GetTesterCommCfgObject(false) in the constructor; the ObjComm setter can
        /// replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Starts empty. ExecuteTestcase appends one capture per selected run and ValidateTest
        /// grades only index 0, so extra runs on the same instance add entries that are never
        /// graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_001()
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

            // The service is started before the selection check and stopped after it, so an
            // unselected case still opens and closes a session but stores no capture.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, iProtocol.Protocol_1_3_2);

            //TEST: Execute Test Case
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> sendenum = new List<byte>();

                // The byte list from EnumDecodeV_1_3 is what picks the illegal-value scenario when
                // it is passed to StartTestCase_V_1_3; the empty list created on the line above is
                // simply replaced.
                sendenum = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.BSH_negotiation_illegal_values, -1);
                //delete previous selected list
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                //Start the new selected testcase
                ObjComm.StartTestCase_V_1_3(5, CoilType.PTx, SectionID.NegPhase_Sec09, false, false, sendenum, false, -1);

                // The timing argument is 78 minus the SS packet length read from
                // QITimingParameters, so it gets smaller as the configured packet length grows.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.SS_Pkt_length);
                ObjComm.Pol_UserInteractions(TestAction.NeedThisCoil, CoilType.PRx, true, true);

                //Start test ends
                ObjComm.Pol_UserInteractions(TestAction.TestDone, CoilType.PTx, true, true);

                // The wait is for CHS messages (MsgType.Charge_Status in the ILL_002 case), and the user is
                // asked to adjust the coil until one arrives.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Getupdatedmsgs() is read only after the wait returns, and it is wrapped as a
                // ComplianceAnalysis capture for the PTx coil. The wait itself is driven by
                // AddStatusMsgs, which in this class describes a Gen_Purp element decoded with
                // Request_Param.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ComplianceAnalysis, CoilType.PTx));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());

            // bRetVal is never changed, so the method returns false; the run's outcome is carried
            // by the stored capture.
            return bRetVal;
        }

        /// <summary>
        /// Validate Testcase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            Boolean bRetVal = false;
            // With no stored capture (the case was not selected, or ExecuteTestcase did not run),
            // the case is marked comp_risk instead of being graded.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is graded, and its sub-results are added straight into
                // testCase.TestResultObject.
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
            // The sub-results are numbered 1 to 4 by their constructor argument, but on the full
            // path they are added to qITest in the order 1, 4, 2, 3.
            QITestResult QI_test1 = null, QI_test2 = null, QI_test3 = null, QI_test4 = null;
            double? T_terminate = 0;
            QIPhaseControl qIPhaseControl = null;
            try
            {
                QI_test1 = new QiDataResultsModel.QITestResult("TD_8_3_5 : Verify Signal strength packet", 1);
                QI_test2 = new QiDataResultsModel.QITestResult("TD_8_3_5 : Measure T_terminate", 2);
                QI_test3 = new QiDataResultsModel.QITestResult("TD_8_3_5 : Verify SRQ/GP packet", 3);
                QI_test4 = new QiDataResultsModel.QITestResult("TD_8_3_5 : Verify timing of consecutive SS packets", 4);

                T_terminate = 0;
                //Take last Qi Phase
                for (int i = qIvalidationhelper.QIPhaseControl.Count - 1; i > 0; i--)
                {
                    // The loop walks phases from the last down to index 1. It stops at the latest
                    // Configuration phase for which GetPreviousQIPhase returns a Ping_Phase, and
                    // keeps that ping phase.
                    if (qIvalidationhelper.QIPhaseControl[i].PhaseType == Phase_Type.Configuartion)
                    {
                        // The null-conditional check is false when GetPreviousQIPhase returns
                        // null, and the same call is repeated to keep the result.
                        if (ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, qIvalidationhelper.QIPhaseControl[i].index)?.PhaseType == Phase_Type.Ping_Phase)
                        {
                            qIPhaseControl = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, qIvalidationhelper.QIPhaseControl[i].index);
                            break;
                        }
                    }
                }

                // Without a ping phase followed by a configuration phase, the only sub-result
                // reported is 1, as comp_risk, in the else branch below.
                if (qIPhaseControl != null)
                {
                    // The SS packet is looked for in the Configuration phase found relative to the
                    // chosen ping phase's index.
                    QIPhaseControl qIPhaseControl1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Configuartion, qIPhaseControl.index);
                    QIMsg qiexpIllegalpackets = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl1, MsgType.sig_str);
                    if (qiexpIllegalpackets != null)
                    {
                        QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qiexpIllegalpackets.iMsgElements, MsgDecodedEnum.Signal_Strength);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QI_test1, qiexpIllegalpackets.GlobalPktIndex, qiexpIllegalpackets.dStartTime, qiexpIllegalpackets.dStopTime);

                        // Sub-result 1 passes only when the decoded Signal_Strength element equals
                        // 0xe2 exactly; any other value gives comp_risk.
                        if (qIMsgElement.DecodedVal == 0xe2)
                        {
                            QI_test1.UpdateTestResult(TestResult.PASS);
                            QI_test1.UpdateTestDesc("Tester sent illegal Signal Strength data packet at " + StaticHelpers.FormatTime(qiexpIllegalpackets.dStartTime, Units.SECONDS));
                        }
                        else
                        {
                            QI_test1.UpdateTestResult(TestResult.comp_risk);
                            QI_test1.UpdateTestDesc("Tester unable to send illegal Signal Strength data packet.");
                        }
                        qITest.AddTest(QI_test1, true);

                        // Every SS packet in the phase feeds the consecutive-timing check. The
                        // last one replaces qiexpIllegalpackets, so the T_terminate search below
                        // starts after the final SS packet rather than the one graded in
                        // sub-result 1.
                        List<QIMsg> Negotiation_pkt = qIPhaseControl1.qIMsgs.FindAll(x => x.msgType == MsgType.sig_str);
                        if (Negotiation_pkt.Count > 0)
                        {
                            qiexpIllegalpackets = Negotiation_pkt.Last();
                            // Sub-result 4 is anchored to the first SS packet's index and start
                            // and stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(QI_test4, Negotiation_pkt.First().GlobalPktIndex, Negotiation_pkt.First().dStartTime, Negotiation_pkt.First().dStopTime);
                        }
                        else
                            qiexpIllegalpackets = null;
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(QI_test4, Negotiation_pkt);
                        // The spacing check covers the whole list and is called with the arguments
                        // 60 and 20.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(QI_test4, Negotiation_pkt, 60, 20);
                        qITest.AddTest(QI_test4, true);

                        //power trasmission
                        QIPhaseControl qIPhaseControl11 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, qIPhaseControl1.index, 1);
                        if (qIPhaseControl11 != null)
                        {
                            //get first config packet
                            QIMsg qiexp = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 0xFF2 && x.dStartTime > qiexpIllegalpackets.dStartTime);
                            // Both searches take the first entry that starts after the last SS
                            // packet: a message whose raw type is 0xFF2, and a firmware assertion
                            // whose raw type is 0x1009. When an assertion is found it takes
                            // priority and T_terminate is taken from coil voltage; the 0xFF2
                            // message is used only otherwise.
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
                                QI_test2.UpdateTestDesc("Could not find detach message after SS packet, unable to measure T_terminate");
                                QI_test2.UpdateTestResult(TestResult.comp_risk);
                            }
                            // The previous Configuration packet is searched backward from qiexp's
                            // message index; when there is no qiexp it stays null.
                            QIMsg qiprevconfigpkt = qiexp == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.Detection_Configuration, 0, qiexp.iMsgInd);
                            // This is nullable arithmetic: if either start time is missing, the
                            // difference is null and the comparison below is false, leaving
                            // sub-result 2 as set above. With starts of 75.0 and 10.0 the gap is
                            // 65, which is above 60, so sub-result 2 becomes comp_risk even after
                            // a measurement.
                            T_terminate = qiexp?.dStartTime - qiprevconfigpkt?.dStartTime;
                            if (T_terminate > 60)
                            {
                                QI_test2.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                QI_test2.UpdateTestResult(TestResult.comp_risk);
                            }
                            qITest.AddTest(QI_test2, true);
                        }
                        else
                        {
                            QI_test2.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                            QI_test2.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(QI_test2, true);
                        }
                        // The SRQ/GP scan covers the full capture list, not only the configuration
                        // phase. It stops at the first Gen_Purp packet whose Op_Code decodes to
                        // 0x01.
                        List<QIMsg> listOfPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.Gen_Purp);
                        QIMsg qIgenmsgs = null;
                        foreach (var qIgenpkt in listOfPackets)
                        {
                            QIMsgElement qIMsgElement1 = ObjComm.objhelper.GetQIdecodedElement(qIgenpkt.iMsgElements, MsgDecodedEnum.Op_Code);
                            if (qIMsgElement1.DecodedVal == 0x01)
                            {
                                qIgenmsgs = qIgenpkt;
                                QI_test3.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(qIgenmsgs.dStartTime, Units.SECONDS));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QI_test3, qIgenpkt.GlobalPktIndex, qIgenpkt.dStartTime, qIgenpkt.dStopTime);
                                break;
                            }
                        }

                        // Finding such a packet means the request was still sent, so sub-result 3
                        // is comp_risk. Finding none is the passing case.
                        if (qIgenmsgs != null)
                            QI_test3.UpdateTestResult(TestResult.comp_risk);
                        else
                        {
                            QI_test3.UpdateTestResult(TestResult.PASS);
                            QI_test3.UpdateTestDesc("SRQ/GP packet is replaced with SS packet");
                        }
                        qITest.AddTest(QI_test3, true);
                    }
                    else
                    {
                        // Reached when no SS packet is found in the configuration phase;
                        // sub-results 2, 3 and 4 are then not added.
                        QI_test1.UpdateTestResult(TestResult.comp_risk);
                        QI_test1.UpdateTestDesc("Tester unable to send SS data packet in place of SRQ packet");
                        qITest.AddTest(QI_test1, true);
                    }
                }
                else
                {
                    QI_test1.UpdateTestResult(TestResult.comp_risk);
                    QI_test1.UpdateTestDesc("BSUT could not enter into Negotiation Phase,Verify the setup and rerun");
                    qITest.AddTest(QI_test1, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id and swallowed. Sub-results already
                // added stay in qITest and the remaining ones are left out.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Relay_Errors, testCase.TestId.ToString() + "--> ValidateTest()" + ex.ToString());
            }
            return bRetVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsg = new List<StatusMessageElement>();
            // The single expected element is a Gen_Purp packet decoded by Request_Param, carrying
            // one message for when it has been received and one asking the user to adjust the coil
            // while it has not.
            StatusMessageElement smg1 = new StatusMessageElement(MsgType.Gen_Purp, false, 1, MsgDecodedEnum.Request_Param)
            {
                strReceivedExpData = String.Format("Tester sent SRQ/GP data packet."),
                strNotreceivedExpData = String.Format("Tester yet to send SRQ/GP data packet, please adjust the coil!"),
            };
            statusMsg.Add(smg1);

            return new StatusMessage(statusMsg, 1);
        }


        #endregion
    }
}
