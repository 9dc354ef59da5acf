/*
 * Runs one test in which the tester sends repeated identification (ID) packets where an SRQ/GP
 * packet would be expected, then judges the device's reaction. ExecuteTestcase builds the ID
 * packet from a random manufacturer code stored in mancode and random bytes. It configures and
 * triggers the tester, waits for the captured messages and stores them as a QIvalidationhelper.
 * ValidateTest reads the first stored helper and the same mancode, so both must run on one
 * instance in that order, with testCase assigned first. The detailed overload records the ID
 * packet check, the consecutive ID timing, T_terminate and the SRQ/GP check as four subresults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using TelbeTix;
using QiDataResultsModel;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    #region Class Documentation
    /// <summary>
    /// Class name: TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_020
    /// File name: TD_8_3_5_TEST_PTX_CPX_NEG_S07_Interrupt_07_20.cs
    /// ----------------------------------------
    /// Test Description:
    /// 
    /// To verify that the BSUT detaches when the Tester sends consecutive ID packets
    /// in place of the SRQ/GP packet.
    /// ----------------------------------------   
    /// 
    ///  Version 1.3.2
    /// </summary>
    #endregion
    class TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_020 : iTestCase
    {
        #region Data Documentation
        /// <summary>
        /// Shared tester communication object, set by the constructor and used for every tester
        /// call and helper lookup.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        #endregion
        #region Function Documentation
        /// <summary>
        /// This function accepts object of QiTesterCommcfg
        /// </summary>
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

        #endregion

        #region Data Documentation
        /// <summary>
        /// Holds the test identity and the aggregate result. It must be assigned before
        /// ExecuteTestcase or ValidateTest.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Receives one entry per selected ExecuteTestcase run. Only index 0 is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Set in ExecuteTestcase and read in ValidateTest. If validation runs without a selected
        /// execution, it stays 0, which is one of the excluded values, so testresult1 becomes
        /// INCONCLUSIVE.
        /// </summary>
        private uint mancode = 0;
        /// <summary>
        /// This property will holds information about a test case
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        #endregion
        #region Data Documentation

        /// <summary>
        /// This property is used to validate the qivalidations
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
        #endregion

        #region Function Documentation
        /// <summary>
        /// To create an instance of qiTestercommcfg and validation helper object.
        /// </summary>
        public TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_020()
        {
            // Fetches the communication object through the QI_TesterCommCfg factory.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// This function performs the following
        /// 1)start the services
        /// 2)Builds the Identification packet
        /// 3)Clears the previous testcases
        /// 4)Configures the next testcase
        /// 5)Configurable Packt to packet timing
        /// 6)Authorize to send data packet
        /// 7)Trigger the data packet
        /// 8)Wiat for specific duration of time
        /// 9)Add qiperforme on tester received packet
        /// 10)Stop services
        /// </summary>
        public bool ExecuteTestcase()
        {
            // Nothing here reassigns retValue, so the method returns false. Results reach
            // ValidateTest through qIvalidationhelpers and mancode.
            bool retValue = false;
          

            // The service is started and stopped regardless of selection, so the two calls always
            // pair up.
            m_ObjComm.Start_Service(testCase.TestId.ToString(), null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // A new random code is drawn on each selected run. ValidateTest later checks this
                // stored value.
                mancode = ModuleHelperTPR.GetRandomPRMC();
                #region Refer .docx for building packet
                // The packet starts with two fixed bytes, which the following lines extend.
                List<byte> identification_packet = new List<byte>() { 0x71, 0x13 };

                //Added on 11-02-19 to send different ManCode and rand bytes for each PRU
                identification_packet.Add((byte)((mancode & 0xFF00) >> 8));
                // The high byte goes in first, then the low byte. For example, mancode 0x1234
                // appends 0x12 and then 0x34. Bits above 16 are dropped.
                identification_packet.Add((byte)(mancode & 0x00FF));

                // Four random bytes follow, giving an 8-byte packet: 2 fixed bytes, 2 code bytes
                // and 4 random bytes.
                identification_packet.AddRange(m_ObjComm.objhelper.getrandomData(4)); 
                #endregion

                // Clears earlier tester state before this test's configuration is loaded.
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
              
                m_ObjComm.StartTestCase_V_1_3(CoilType.Coil_A6, SectionID.Pwr_Control,
            false, false, identification_packet, false,
                       -1, true, iCheckMopbittimerinterval: 0, isthermalVal: false, isalternatethermalVal: false,
                                              PowerPref: -1);

               
               // Spacing is 78 minus the ID packet length. For example, a length of 12 gives 66.
               m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)m_ObjComm.QITimingParameters.ID_Pkt_length);
                /*Authorize Packet*/
                m_ObjComm.Pol_UserInteractions(TestAction.Approval, CoilType.Coil_A11, true, true, false);
                /*Trigger Packet*/
                m_ObjComm.Pol_UserInteractions(TestAction.Trigger, CoilType.Coil_A6, true, true, false);

                // Waits until the ID status element from AddStatusMsgs is satisfied or the
                // one-minute delay parameter ends.
                m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._1_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Snapshots the captured messages for ValidateTest under check code S06_01.
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CheckCode_S06_01, CoilType.Coil_A6));


            }
            m_ObjComm.Stop_Service(testCase.TestId.ToString(),null,false);
            return retValue;
        }
        /// <summary>
        /// This function performs the following
        /// 1)Check if number of qiph is greater than 0 
        /// 2)If it is set the validation result
        /// 3)Else update the testresult to inconclusive and update the description as "Could not capture complete message,verify setup and rerun"
        /// </summary>
         public bool ValidateTest()
        {
            bool retValue = false;

            // The count is zero when no selected execution has run on this instance.
            if (qIvalidationhelpers.Count > 0)
            {
                // Adds the subresults, then the next line re-applies the result object's current
                // TestResult.
                retValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retValue;
        }
        /// <summary>
        /// This function performs the following 
        /// 1)Get the negotiation phase preceding the identification and configuration phase
        /// 2)Get the expected identification and configuration phase
        /// 3)Get the Identification packet from the phase
        /// 4)Verifies whether the packet is a Identification packet or not
        /// 5)Compares the mancode and decides the result
        /// 6)Verifies the timing of consecutive Identification packets
        /// 7)Measures T_terminate after the last Identification packet
        /// 8)Verifies whether the SRQ/GP packet was sent
        /// 9)Capture the test results
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retValue = false;
            


            try
            {
                // Subresults are added in the order 1, 4, 2, 3. The early-exit branches add only
                // testresult1.
                QITestResult testresult1 = new QITestResult("TD_8_3_5 : Verify Identification packet", 1);
                QITestResult testresult2 = new QITestResult("TD_8_3_5 : Measure T_terminate", 2);
                QITestResult testresult3 = new QITestResult("TD_8_3_5 : Verify SRQ/GP packet", 3);
                QITestResult testresult4 = new QITestResult("TD_8_3_5 : Verify timing of consecutive ID packets", 4);
              
              
                // Select the Negotiation phase

                QIPhaseControl negotiationPhase = null;
                // Walks the phases backward to index 1. It takes the latest
                // identification/configuration phase that has a negotiation phase before it.
                for (int iNumPhases = qIvalidationhelper.QIPhaseControl.Count - 1; iNumPhases > 0; iNumPhases--)
                {
                    if (qIvalidationhelper.QIPhaseControl[iNumPhases].PhaseType == Phase_Type.Identification_And_Configuration_Phase)
                    {
                        if (m_ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, qIvalidationhelper.QIPhaseControl[iNumPhases].index)?.PhaseType == Phase_Type.Negotiation_phase)
                        {
                            negotiationPhase = m_ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, qIvalidationhelper.QIPhaseControl[iNumPhases].index);
                            break;
                        }
                    }
                }
                if (negotiationPhase != null)
                {
                    // Looks up the identification/configuration phase from the negotiation phase's
                    // index.
                    QIPhaseControl idConfigPhase = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, negotiationPhase.index, 0);
                    if (idConfigPhase != null)
                    {
                        // Requests an Identification message from the phase with argument 1. A
                        // null result leads to INCONCLUSIVE for testresult1.
                        QIMsg Illegal_pkt = m_ObjComm.objhelper.GetExpectedPacketfromPhase(idConfigPhase, MsgType.Identification, 1);

                        if (Illegal_pkt != null)
                        {
                            testresult1.UpdateTestResult(TestResult.PASS);
                            testresult1.UpdateTestDesc("Tester sent illegal ID packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testresult1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                            // Passes the packet to the helper's identification check, which may
                            // update testresult1. The mancode check below then applies its own
                            // result.
                            m_ObjComm.objhelper.VerifyIdentificationPacket(testresult1, Illegal_pkt, -1, 3, 1, (uint)0);

                            // The stored code must differ from each of the four listed values to
                            // give PASS. Any one of them gives INCONCLUSIVE.
                            if (mancode != 0x0000 && mancode != 0x0024 && mancode != 0xCAB2 && mancode != 0xFFFF)
                                testresult1.UpdateTestResult(TestResult.PASS);
                            else
                                testresult1.UpdateTestResult(TestResult.INCONCLUSIVE);
                            // Reports the code in hex. For example, mancode 6699 is shown as
                            // 0x1A2B.
                            testresult1.UpdateTestDesc("Tester set PRMC field is 0x" + mancode.ToString("X").ToUpper());
                            qITest.AddTest(testresult1, true);

                            // Collects every ID message of the phase in list order as the
                            // consecutive run to be timed.
                            List<QIMsg> idPackets = idConfigPhase.qIMsgs.FindAll(x => x.msgType == MsgType.Identification);
                            if (idPackets.Count > 0)
                            {
                                // Repointing to the last ID packet makes the removal search and
                                // T_terminate start from the end of the run.
                                Illegal_pkt = idPackets.Last();
                                // Unlike the CFG variant, this maps from the first packet's start
                                // to the last packet's start.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testresult4, idPackets.First().GlobalPktIndex, idPackets.First().dStartTime, idPackets.Last().dStartTime);
                            }
                            else
                                Illegal_pkt = null;
                            m_ObjComm.objhelper.UpdateConsecutivePacketsDescription(testresult4, idPackets);
                            // Checks spacing of the ID packets against the values 60 and 20,
                            // writing into testresult4.
                            m_ObjComm.objhelper.ValidateConsecutivePacketTiming(testresult4, idPackets, 60, 20);
                            qITest.AddTest(testresult4, true);

                            // A following ping phase is taken as detaching. Without one,
                            // testresult2 is FAIL.
                            QIPhaseControl nextPhase = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, idConfigPhase.index, 1);
                            if (nextPhase != null)
                            {
                                QIMsg removalPacket = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Power_Removal && x.dStartTime > Illegal_pkt.dStartTime);
                                // The coil-voltage-removal assertion takes precedence over the
                                // Power_Removal packet for T_terminate.
                                AssersionMsg coilVoltageMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Coil_Voltage_Removal && x.dStartTime > Illegal_pkt.dStartTime);
                                if (coilVoltageMsg != null)
                                {
                                    m_ObjComm.objhelper.GetT_terminatefromCoilVtg(testresult2, coilVoltageMsg, Illegal_pkt, m_ObjComm.m_MeasurementObj);
                                }
                                else if (removalPacket != null)
                                {
                                    m_ObjComm.objhelper.GetT_terminate(testresult2, removalPacket, Illegal_pkt, m_ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    testresult2.UpdateTestDesc("Could not find power removal packet after ID packet, unable to measure T_terminate");
                                    testresult2.UpdateTestResult(TestResult.INCONCLUSIVE);
                                }

                                QIMsg prevCfgPacket = removalPacket == null ? null : m_ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.Tester_Msg, 0, removalPacket.iMsgInd);
                                // If the removal packet or the earlier message is null, the lifted
                                // comparison is false and the block is skipped. A gap above 60
                                // gives INCONCLUSIVE.
                                if (removalPacket?.dStartTime - prevCfgPacket?.dStartTime > 60)
                                {
                                    testresult2.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    testresult2.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(testresult2, removalPacket.GlobalPktIndex, removalPacket.dStartTime, prevCfgPacket.dStartTime);
                                }
                                qITest.AddTest(testresult2, true);
                            }
                            else
                            {
                                testresult2.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                                testresult2.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(testresult2, true);
                            }

                        }
                        else
                        {
                            // Without an ID packet, subresults 2 and 4 are not recorded. Subresult
                            // 3 is still added below.
                            testresult1.UpdateTestResult(TestResult.INCONCLUSIVE);
                            testresult1.UpdateTestDesc("Tester unable to send Identification packet after negotiation Phase");
                            qITest.AddTest(testresult1, true);

                        }

                        // This check sits outside the ID-packet branch, so it runs whenever the
                        // identification/configuration phase was found. It scans the whole
                        // capture.
                        List<QIMsg> srqPackets = m_ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.SRQ_GP_Packet);
                        QIMsg srqPacket = null;
                        foreach (QIMsg packet in srqPackets)
                        {
                            QIMsgElement requestElement = m_ObjComm.objhelper.GetQIdecodedElement(packet.iMsgElements, MsgDecodedEnum.SRQ_GP_Request);
                            // Only packets whose decoded SRQ_GP_Request equals 1 count. The first
                            // match is reported.
                            if (requestElement.DecodedVal == 1)
                            {
                                srqPacket = packet;
                                testresult3.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(srqPacket.dStartTime));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testresult3, srqPacket.GlobalPktIndex, srqPacket.dStartTime, srqPacket.dStartTime);
                                break;
                            }
                        }
                        // Any SRQ/GP request gives INCONCLUSIVE. Finding none gives PASS, because
                        // ID packets took its place.
                        if (srqPacket != null)
                            testresult3.UpdateTestResult(TestResult.INCONCLUSIVE);
                        else
                        {
                            testresult3.UpdateTestResult(TestResult.PASS);
                            testresult3.UpdateTestDesc("SRQ/GP packet is replaced with ID packet");
                        }
                        qITest.AddTest(testresult3, true);

                    }
                    else
                    {
                        testresult1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testresult1.UpdateTestDesc("BSUT could not enter into Identification and configuration phase after Negotiation Phase ,Verify the setup and rerun");
                        qITest.AddTest(testresult1, true);
                    }

                }
                else
                {
                    testresult1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testresult1.UpdateTestDesc("BSUT could not enter into Negotiation phase,Verify the setup and rerun");
                    qITest.AddTest(testresult1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Subresults already added remain, and false is
                // returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }


            return retValue;
        }
        /// <summary>
        /// This function performs the following
        /// 1)Add the status messages
        /// 2)Capture the information about the coils
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Builds the single-element wait condition that watches for an Identification message.
            List<StatusMessageElement> _lstStatusMsgs = new List<StatusMessageElement>();

            StatusMessageElement smgse = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.Control_protocol_revision);
            smgse.strReceivedExpData = "Tester sent ID data packet.";
            smgse.strNotreceivedExpData = "Tester yet to send ID data packet, please adjust the coil!";
            _lstStatusMsgs.Add(smgse);
            return new StatusMessage(_lstStatusMsgs, 1);
        }

        #endregion Function Documentation
    }
}
