/*
 * Runs and checks one test in which the tester sends an RX_EPT packet carrying error code 3 to the
 * BSUT, then judges how the BSUT ends power. ExecuteTestcase queues that packet and starts the
 * case on the TX_COIL_SPATIAL_z coil. It then prompts the user, waits for the expected messages
 * and stores the capture in qIvalidationhelpers. ValidateTest() later reads the first stored
 * helper and adds sub-results for the EPT code, the EPT timing and T-terminate to the case's
 * result object. ExecuteTestcase must run first, or validation reports Error.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_004 : iTestCase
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
        /// ExecuteTestcase appends one helper per capture and ValidateTest reads only index 0; it
        /// starts empty, so ValidateTest() can test Count without a null check.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            set { _qivalidation = value; }
            get { return _qivalidation; }
        }

        public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_004()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }
        /// <summary>
        /// The service is stopped on both paths, and the capture runs only when the case is
        /// selected. The returned value stays false, so the outcome of a run is the helper added to
        /// qIvalidationhelpers.
        /// </summary>
        public Boolean ExecuteTestcase()
        {
            bool returnValue = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {


                // A single RX_EPT packet with the one payload byte 0x03 and no preamble;
                // ValidateTest later expects the decoded Error_Code to be 3, matching this byte.
                List<QiPacket> customPackets = new List<QiPacket>() { new QiPacket(5, 0, (byte)MsgType.RX_EPT, 0, false, false) { payload = new List<byte>() { 0x03 }, PreambleCount = 0 } };

                // The previous case is cleared and the custom packet loaded before
                // StartTestCase_V_1_3, so the EPT packet is in place when the case starts.
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                this.ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, 0, customPackets);

                this.ObjComm.StartTestCase_V_1_3(4, CoilType.TX_COIL_SPATIAL_z, SectionID._11_Monitoring_Power_Transmitters, false, false, null);
                this.ObjComm.Pol_UserInteractions(TestAction.Place_Coil_DUT, CoilType.TX_COIL_SPATIAL_z);
                this.ObjComm.Pol_UserInteractions(TestAction.Start_Test, CoilType.TX_COIL_SPATIAL_z);

                // Waits using the one-minute timing parameter, tracking the status elements from
                // AddStatusMsgs: the identification packet, then the EPT packet.
                this.ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Messages are read only after the wait, so the helper holds what was captured
                // during the whole run.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.UnSpecified, CoilType.TX_COIL_SPATIAL_z));
            }
   
            ObjComm.Stop_Service(testCase.TestId);
            return returnValue;
        }
        /// <summary>
        /// With no helper, as when the case was not selected, the case is set to Error with a
        /// re-run hint instead of being validated.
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
        /// Needs the EPT phase, an RX_ID_PACKET in it and its first RX_EPT; a miss at any of these
        /// adds only the EPT sub-result as Error. When all three are found, the EPT code, EPT
        /// timing and T-terminate sub-results are added in that order. An exception is logged as a
        /// warning, and sub-results already added stay in qITest.
        /// </summary>
        public Boolean ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isValidated = false;
            try
            {
                QITestResult qIIllegalTest = new QITestResult("TD_8_4_4 : Verify EPT/ot packet", 1);
                QITestResult qITTest = new QITestResult("TD_8_4_4 : Verify T-terminate", 2);
                QITestResult qinterPEPValid = new QITestResult("TD_8_4_4 : Measure timing of EPT/ot packet", 3);
                

                #region PartA:
                // This search starts at 0, while the removal-of-power search below starts at this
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

                            // Index and timing of the first EPT are mapped onto the sub-result
                            // whether the code check passes or not.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qIIllegalTest, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            if (ept.ParamValue == 3)
                            {
                                qIIllegalTest.UpdateTestResult(TestResult.PASS);
                                qIIllegalTest.UpdateTestDesc("Tester sent EPT/ot data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));

                            }
                            else
                            {
                                qIIllegalTest.UpdateTestResult(TestResult.Error);
                                qIIllegalTest.UpdateTestDesc("Tester unable to send EPT/ot data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                            }
                            qITest.AddTest(qIIllegalTest);


                            // Illegal_pkt now becomes the last RX_EPT of the phase, so T-terminate
                            // and the TPreq and assertion searches measure from the last EPT sent,
                            // not the first.
                            var PLDRSeqmsg = qisendillegalresponse.qIMsgs.FindAll(x => x.msgType == MsgType.RX_EPT);
                            if (PLDRSeqmsg.Count > 0)
                                Illegal_pkt = PLDRSeqmsg.Last();
                            else
                                Illegal_pkt = null;
                            qinterPEPValid.UpdateTestDesc("Tester sent " + PLDRSeqmsg.Count.ToString() + " consecutive EPT packets.");
                            // Every RX_EPT message of the phase goes to the consecutive timing
                            // check with the limits 5000 and 3000.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qinterPEPValid, PLDRSeqmsg, 5000, 3000);
                            qITest.AddTest(qinterPEPValid);


                            // If no Removal_of_Power phase with EXT_WPC_ID_1 follows the EPT
                            // phase, T-terminate is set to Error.
                            QIPhaseControl qisendillegalTermresponse = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Removal_of_Power, qisendillegalresponse.index, 1, MsgType.EXT_WPC_ID_1);

                            if (qisendillegalTermresponse != null)
                            {
                               
                                // If no 0x0FE2 message follows the last EPT, TPreq is null and the
                                // one-minute check below is skipped.
                                var TPreq = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 0x0FE2 && x.dStartTime > Illegal_pkt.dStartTime);

                                // A 0x1009 firmware assertion message after the last EPT takes
                                // priority, and T-terminate then comes from the coil voltage.
                                // Otherwise it comes from TPreq, which may be null.
                                var assersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 0x1009 && x.dStartTime > Illegal_pkt.dStartTime);
                                if (assersionMsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qITTest, assersionMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    ObjComm.objhelper.GetT_terminate(qITTest, TPreq, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                QIMsg StartCfgTime = TPreq == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.TX_TEXT, MsgCategory.CFG, 0, TPreq.iMsgInd);
                                // If either message is missing, the difference is null, and null
                                // is never greater than 60.0, so no error follows. Example: TPreq
                                // at 75.0 and the CFG start at 10.0 give 65.0 > 60.0, so the
                                // sub-result becomes Error.
                                double? CalculatedT_DetachwithinTime = TPreq?.dStartTime - StartCfgTime?.dStartTime;
                                double DetachTimeLimit = 1 * 60.0;
                                if (CalculatedT_DetachwithinTime > DetachTimeLimit)
                                {
                                    qITTest.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    qITTest.UpdateTestResult(TestResult.Error);
                                    if (StartCfgTime != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITTest, TPreq.GlobalPktIndex, TPreq.dStartTime, StartCfgTime.dStartTime);

                                }

                                qITest.AddTest(qITTest);

                            }
                            else
                            {
                                qITTest.UpdateTestDesc("BSUT didn't removed power signal");
                                qITTest.UpdateTestResult(TestResult.Error);
                                qITest.AddTest(qITTest);

                            }
                        }
                        else
                        {
                            qIIllegalTest.UpdateTestResult(TestResult.Error);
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WARNING, testCase.TestId + " --> " + "ValidateTest()" + ex);
            }
            return isValidated;
        }
        /// <summary>
        /// Position 1 is the RX_ID_PACKET and position 2 the RX_EPT, each with text for the
        /// received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.RX_ID_PACKET, false, 1, MsgDecodedEnum.COMM_ESTABLISH, null);

            statusMessageElement1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement1);

            StatusMessageElement statusMessageElement3 = new StatusMessageElement(MsgType.RX_EPT, false, 2, MsgDecodedEnum.COMM_ESTABLISH, null);
            statusMessageElement3.strReceivedExpData = "Tester sent EPT/ot data packet.";
            statusMessageElement3.strNotreceivedExpData = "Tester yet to send EPT/ot, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement3);

            StatusMessage statusMessage = new StatusMessage(statusMessageElements, 2);
            return statusMessage;
            
        }
    }
}
