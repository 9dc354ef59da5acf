/*
 * Runs and checks one test in which the tester sends an RX_EPT packet with error code 4 to the
 * BSUT, then judges how the BSUT removes power. ExecuteTestcase loads that packet and starts the
 * case on the TX_COIL_SPATIAL_z coil. It then asks the user to place the coil and start, waits for
 * the identification and EPT packets, and stores the capture as a QIvalidationhelper.
 * ValidateTest() then checks the first stored capture, adding EPT code, EPT timing and T-terminate
 * sub-results to the case's result object. Validation without a prior run reports Error.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_005 : iTestCase
    {
        public TestCaseDetails testCase
        {
            set
            {
                testObj = value;
            }
            get
            {
                return testObj;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            set { m_ObjComm = value; }
            get { return m_ObjComm; }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Filled by ExecuteTestcase and read at index 0 by ValidateTest; created empty in the
        /// constructor, so its Count can be checked directly.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            set { _qivalidation = value; }
            get { return _qivalidation; }
        }

        public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_005()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }
        /// <summary>
        /// Start_Service and Stop_Service bracket the run even when the case is not selected. The
        /// result stays false; what matters is the helper appended to qIvalidationhelpers.
        /// </summary>
        public Boolean ExecuteTestcase()
        {
            bool returnValue = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {


                // One RX_EPT packet with the single payload byte 0x04 and PreambleCount 0; the
                // validator checks that the decoded Error_Code equals 4, this same byte.
                List<QiPacket> customPackets = new List<QiPacket>() { new QiPacket(5, 0, (byte)MsgType.RX_EPT, 0, false, false) { payload = new List<byte>() { 0x04 }, PreambleCount = 0 } };

                // Clearing and loading the packet come before StartTestCase_V_1_3, so the case
                // starts with the EPT packet already queued.
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                this.ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, 0, customPackets);

                this.ObjComm.StartTestCase_V_1_3(4, CoilType.TX_COIL_SPATIAL_z, SectionID._11_Monitoring_Power_Transmitters, false, false, null);
                this.ObjComm.Pol_UserInteractions(TestAction.Place_Coil_DUT, CoilType.TX_COIL_SPATIAL_z);
                this.ObjComm.Pol_UserInteractions(TestAction.Start_Test, CoilType.TX_COIL_SPATIAL_z);

                // Waits up to the one-minute timing parameter for the two status elements built in
                // AddStatusMsgs.
                this.ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Captured messages are taken only after the wait ends, so the helper covers the
                // full run.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.UnSpecified, CoilType.TX_COIL_SPATIAL_z));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return returnValue;
        }
        /// <summary>
        /// Only the first helper is validated; an empty list sets the case to Error and asks for a
        /// re-run.
        /// </summary>
        public Boolean ValidateTest()
        {
            bool isValidated = false;
            if (qIvalidationhelpers.Count > 0)
            {
                isValidated = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }
            return isValidated;
        }

        /// <summary>
        /// The EPT phase, an RX_ID_PACKET inside it and its first RX_EPT must all be found, or only
        /// the EPT sub-result is added, as Error. Otherwise the EPT code, timing and T-terminate
        /// sub-results are added in that order. An exception ends validation with a logged warning,
        /// and the sub-results added before it remain.
        /// </summary>
        public Boolean ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isValidated = false;
            try
            {
                QITestResult qIIllegalTest = new QITestResult("TD_8_4_4 : Verify EPT/ov packet", 1);
                QITestResult qITTest = new QITestResult("TD_8_4_4 : Verify T-terminate", 2);
                QITestResult qinterPEPValid = new QITestResult("TD_8_4_4 : Measure timing of EPT/ov packet", 3);
                

                #region PartA:
                // This search starts from 0; the Removal_of_Power search later starts from this
                // phase's index.
                QIPhaseControl qisendillegalresponse = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.EPT, 0, 5, MsgType.RX_EPT);
                if (qisendillegalresponse != null)
                {
                    QIMsg ExpxPLDRStatus = ObjComm.objhelper.GetExpectedPacketfromPhase(qisendillegalresponse, MsgType.RX_ID_PACKET, 1);

                    if (ExpxPLDRStatus != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qisendillegalresponse, MsgType.RX_EPT, 0);
                        if (Illegal_pkt != null)
                        {
                            QIMsgElement ept = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Error_Code);

                            // Index and timing are mapped from the first EPT whether or not its
                            // code matches 4.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qIIllegalTest, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            if (ept.ParamValue == 4)
                            {
                                qIIllegalTest.UpdateTestResult( TestResult.PASS);
                                qIIllegalTest.UpdateTestDesc("Tester sent EPT/ov data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));

                            }
                            else
                            {
                                qIIllegalTest.UpdateTestResult(TestResult.Error);
                                qIIllegalTest.UpdateTestDesc("Tester unable to send EPT/ov data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                            }
                            qITest.AddTest(qIIllegalTest);
                          

                            // Illegal_pkt is moved to the last RX_EPT of the phase, so T-terminate
                            // and the later message searches are timed from the final EPT.
                            var PLDRSeqmsg = qisendillegalresponse.qIMsgs.FindAll(x => x.msgType == MsgType.RX_EPT);
                            if (PLDRSeqmsg.Count > 0)
                                Illegal_pkt = PLDRSeqmsg.Last();
                            else
                                Illegal_pkt = null;
                            qinterPEPValid.UpdateTestDesc("Tester sent " + PLDRSeqmsg.Count.ToString() + " consecutive EPT packets.");
                           // All RX_EPT messages of the phase are passed with the limits 5000 and
                           // 3000 to the consecutive timing check.
                           ObjComm.objhelper.ValidateConsecutivePacketTiming(qinterPEPValid, PLDRSeqmsg, 5000, 3000);
                            qITest.AddTest(qinterPEPValid);



                            // When no Removal_of_Power phase with EXT_WPC_ID_1 is found after the
                            // EPT phase, the else branch sets T-terminate to Error.
                            QIPhaseControl qisendillegalTermresponse = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Removal_of_Power, qisendillegalresponse.index, 1, MsgType.EXT_WPC_ID_1);
                        
                            if (qisendillegalTermresponse != null)
                            {

                                // TPreq is the first 0x0FE2 message after the last EPT. If it is
                                // missing, the one-minute check below is skipped.
                                var TPreq = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 0x0FE2 && x.dStartTime > Illegal_pkt.dStartTime);
                              
                                // A 0x1009 assertion message after the last EPT makes T-terminate
                                // come from the coil voltage. Without it, TPreq is used, even if
                                // it is null.
                                var assersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 0x1009 && x.dStartTime > Illegal_pkt.dStartTime);
                                if (assersionMsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qITTest, assersionMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    ObjComm.objhelper.GetT_terminate(qITTest, TPreq, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                // The CFG message is looked up only when TPreq exists, searching
                                // before TPreq's message index.
                                QIMsg StartCfgTime = TPreq == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.TX_TEXT, MsgCategory.CFG, 0, TPreq.iMsgInd);
                                // A missing TPreq or CFG message gives null, which never exceeds
                                // 60.0, so no error is set. Example: CFG at 20.0 and TPreq at 90.0
                                // give 70.0 > 60.0, which sets Error and maps TPreq's index with
                                // both start times.
                                double? CalculatedT_DetachwithinTime = TPreq?.dStartTime - StartCfgTime?.dStartTime;
                                double DetachTimeLimit = 1 * 60.0;
                                if (CalculatedT_DetachwithinTime > DetachTimeLimit)
                                {
                                    qITTest.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    qITTest.UpdateTestResult( TestResult.Error);
                                    if (StartCfgTime != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITTest, TPreq.GlobalPktIndex, TPreq.dStartTime, StartCfgTime.dStartTime);

                                }

                                qITest.AddTest(qITTest);

                            }
                            else
                            {
                                qITTest.UpdateTestDesc("BSUT didn't removed power signal");
                                qITTest.UpdateTestResult( TestResult.Error);
                                qITest.AddTest(qITTest);

                            }
                        }
                        else
                        {
                            qIIllegalTest.UpdateTestResult( TestResult.Error);
                            qIIllegalTest.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                            qITest.AddTest(qIIllegalTest);
                        }
                    }
                    else
                    {
                        qIIllegalTest.UpdateTestDesc("Tester unable to send EPT packets,Verify the setup and re run");
                        qIIllegalTest.UpdateTestResult(TestResult.Error);
                        qITest.AddTest(qIIllegalTest);

                    }

                }
                else
                {
                    qIIllegalTest.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                    qIIllegalTest.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(qIIllegalTest);
                }
                #endregion

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WARNING, testCase.TestId + "--> " + "ValidateTest()" + ex);
            }
            return isValidated;
        }
        /// <summary>
        /// The RX_ID_PACKET is tracked at position 1 and the RX_EPT at position 2, each with text
        /// for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.RX_ID_PACKET, false, 1, MsgDecodedEnum.COMM_ESTABLISH, null);

            statusMessageElement1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement1);

            StatusMessageElement statusMessageElement3 = new StatusMessageElement(MsgType.RX_EPT, false, 2, MsgDecodedEnum.COMM_ESTABLISH, null);
            statusMessageElement3.strReceivedExpData = "Tester sent EPT/ov data packet.";
            statusMessageElement3.strNotreceivedExpData = "Tester yet to send EPT/ov, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement3);

            StatusMessage statusMessage = new StatusMessage(statusMessageElements, 2);
            return statusMessage;

        }
    }
}
