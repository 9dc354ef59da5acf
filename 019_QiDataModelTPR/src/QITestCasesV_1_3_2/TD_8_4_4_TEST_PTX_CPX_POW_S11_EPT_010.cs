/*
 * Runs and judges a Qi test case in which the tester keeps sending End Power Transfer packets with
 * the centering_verification_fail reason, then checks how the BSUT stops power. ExecuteTestcase
 * starts the tester service and loops the EPT packet on a timer. It drives the HPP coil into power
 * detection, waits for the status messages from AddStatusMsgs and stores the captured messages in
 * one QIvalidationhelper. ValidateTest must run after that: it reads the first stored helper and
 * adds up to three sub-results to the test result, for the EPT reason, EPT repeat timing and
 * T-terminate. The helper list and ObjComm are the state both steps share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_010 : iTestCase
    {

        #region Members

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one helper per selected run, and ValidateTest reads only index
        /// 0, so a second run's capture is never validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion Members

        #region Properties

        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion Properties

        #region Methods

        /// <summary>
        /// The helper list starts empty, so calling ValidateTest before a selected ExecuteTestcase
        /// takes its FAIL_Conf "could not capture" path.
        /// </summary>
        public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_010()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bret = false;
            // The two ApplicationMode flags are ORed into one int. Stop_Service at the end runs
            // whether or not the case is selected, so every start is paired with a stop.
            ObjComm.Start_Service(testCase.TestId, null, false, (int)(QI_TesterCommCfg.ApplicationMode.QI_APP_DISPLAY_DECODED |
                                                                      QI_TesterCommCfg.ApplicationMode.QI_APP_CAPTURE_LOGS));
            // When the case is not selected, no packet is looped and no helper is added.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region Loop Ept/rst data detect phase
                List<QiPacket> lstpackets = new List<QiPacket>();//0x05 0x02 0x0B
                // One EPT packet is built. Its payload is the single reason byte, and
                // PreambleCount is forced to 0 before the packet goes into the list that is
                // looped.
                QiPacket packet = new QiPacket(5, 0,
                                               (byte)QiBaseConstants.EPT_packet_type.end_power_tr, bCRC16: false, bSendAsIs: false);
                packet.payload = new List<byte> { (byte)QiBaseConstants.EPT_Reason_type.centering_verification_fail };
                packet.PreambleCount = 0;
                lstpackets.Add(packet);//5 02 0B
                // The tester's previous test case is cleared before the packet loop is armed and
                // before StartTestCase_V_1_3 starts this case.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Mode_0,lstpackets);
                ObjComm.StartTestCase_V_1_3(4, CoilType.HPP, SectionID.section_4, false,
                                  false, null);
                #endregion

                #region On power Detects waiting for valid msgs
                ObjComm.Pol_UserInteractions(TestAction.Auto, CoilType.HPP);
                ObjComm.Pol_UserInteractions(TestAction.OnPowerDetects, CoilType.HPP);
                // The StatusMessage passed here lists ping response and EPT as the messages to
                // watch for. The operator is shown its received or not-received texts.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay,
                                         ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Getupdatedmsgs is read only after the wait returns, and the capture is tagged
                // PTx_DET_SS on the HPP coil for ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                                                              ComplianceSubtestEnum.PTx_DET_SS, CoilType.HPP));

                #endregion

            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            // bret is never assigned in this method, so it returns false. The outcome reaches
            // ValidateTest through qIvalidationhelpers.
            return bret;
        }

        public bool ValidateTest()
        {
            bool bret = false;

            if (qIvalidationhelpers.Count > 0)
            {
                bret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the sub-tests have been added, the result object's own TestResult is
                // written back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_Conf);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bret;
        }

        /// <summary>
        /// Walks a fixed chain: find the power-detection phase with EPT, require a
        /// Ready_For_Power_Transfer packet in it, check the first EPT's reason, time all EPTs, then
        /// look for a later LOOKError phase with LDC and measure T-terminate. A missing link at any
        /// step ends the chain with a FAIL_Conf result on reqITest1 or reqITest2. Sub-results go to
        /// qITest in the order 1, 3, 2, and the method returns false in every path.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bret = false;

            try
            {
                QITestResult reqITest1 = new QITestResult("TD_8_4_4 : Verify EPT/rst packet", 1);
                QITestResult reqITest2 = new QITestResult("TD_8_4_4 : Verify T-terminate", 2);
                QITestResult reqITest3 = new QITestResult("TD_8_4_4 : Measure timing of EPT/rst packet", 3);
                double t_terminate = 0;
                QIPhaseControl iEPT_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.OnPowerDetection,
                                                                                        0, 5, MsgType.End_Power_Transfer);
                if (iEPT_phase != null)
                {
                    // The EPT checks run only when a Ready_For_Power_Transfer packet (index 1) is
                    // present in the phase; otherwise only reqITest1 is added, as FAIL_Conf.
                    QIMsg valid_pack = ObjComm.objhelper.GetExpectedPacketfromPhase(iEPT_phase, MsgType.Ready_For_Power_Transfer, 1);
                    if (valid_pack != null)
                    {
                        // Index 0 picks the first EPT in the phase, and its reason byte decides
                        // reqITest1.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(iEPT_phase, MsgType.End_Power_Transfer, 0);
                        if (Illegal_pkt != null)
                        {
                            QIMsgElement EPTReason = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.EPT_Reason);
                            // The packet index and start/stop times are put on reqITest1 before
                            // the verdict, so either outcome carries them.
                            ModuleHelper.ModuleHelperTPR.Map_TestResult_Index_Timing(reqITest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            // PASS only when the decoded EPT_Reason equals the
                            // centering_verification_fail value looped in ExecuteTestcase; any
                            // other reason gives FAIL_Conf.
                            if (EPTReason.ParamValue == (int)QiBaseConstants.EPT_Reason_type.centering_verification_fail)
                            {

                                reqITest1.UpdateTestResult(TestResult.PASS);
                                reqITest1.UpdateTestDesc("Tester sent EPT/rst data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO));
                            }
                            else
                            {
                                reqITest1.UpdateTestResult(TestResult.FAIL_Conf);
                                reqITest1.UpdateTestDesc("Tester usent EPT/rst data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO));
                            }
                            qITest.AddTest(reqITest1, true);
                            List<QIMsg> lstEPTs = iEPT_phase.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer);
                            // Illegal_pkt is rebound to the last EPT in the phase, so the later
                            // searches start after the final EPT. With EPTs starting at 1.0, 1.3
                            // and 1.6, only messages starting after 1.6 qualify.
                            if (lstEPTs.Count > 0) Illegal_pkt = lstEPTs.Last(); else Illegal_pkt = null;
                            reqITest3.UpdateTestDesc("Tester sent " + lstEPTs.Count.ToString() + " consecutive EPT packets.");
                            // Every EPT in the phase goes to the timing check with the two numeric
                            // limits given, and the result lands on reqITest3.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(reqITest3, lstEPTs,
                                    5000,
                                    3000);

                            qITest.AddTest(reqITest3, true);
                            //Verify Power Detach               
                            QIPhaseControl iselect_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.LOOKError,
                                                                                         iEPT_phase.index, 1, MsgType.LDC);
                            // T-terminate is measured only when a LOOKError phase with LDC is
                            // found after the EPT phase; otherwise reqITest2 fails as power not
                            // removed.
                            if (iselect_phase != null)
                            {
                                //Verify T_terminate
                                QIMsg resume_Ldc_100percent = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 &&
                                (x.dStartTime > Illegal_pkt.dStartTime));
                                // A framework assertion message of type 0x1009 after the last EPT
                                // is looked up as well. When present, it is used in preference to
                                // the message found above.
                                AppFrameWork.AssersionMsg ObjCvoltMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 0x1009 &&
                                         (x.dStartTime > Illegal_pkt.dStartTime));
                                if (ObjCvoltMsg != null)//Msg is lost hence using Context data cvoltmsg instead
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(reqITest2, ObjCvoltMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    ObjComm.objhelper.GetT_terminate(reqITest2, resume_Ldc_100percent, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                // A null resume_Ldc_100percent skips the ping lookup and the
                                // over-60 check.
                                QIMsg prevping = resume_Ldc_100percent == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false,
                                                    MsgType.Digital_Ping, MsgCategory.Ping, 0, resume_Ldc_100percent.iMsgInd);
                                double? highStart = resume_Ldc_100percent?.dStartTime;
                                double? lowStart = prevping?.dStartTime;
                                // The subtraction yields null when either start time is null. A
                                // null compared with > is false, so the detach failure below is
                                // skipped.
                                double? highLowHigh = highStart - lowStart;
                                double highHigh = 60;
                                // Example: a resume message at 75.2 and its preceding digital ping
                                // at 10.0 give 65.2, which is over 60, so reqITest2 becomes
                                // FAIL_Conf. 50.0 would leave reqITest2 as GetT_terminate set it.
                                if (highLowHigh > highHigh)
                                {
                                    reqITest2.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    reqITest2.UpdateTestResult(TestResult.FAIL_Conf);
                                    if (prevping != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(reqITest2, resume_Ldc_100percent.GlobalPktIndex, resume_Ldc_100percent.dStartTime, prevping.dStartTime);
                                }
                                qITest.AddTest(reqITest2, true);
                            }
                            else
                            {
                                // No LOOKError phase with LDC followed the EPT phase.
                                reqITest2.UpdateTestDesc("BSUT didn't removed power signal");
                                reqITest2.UpdateTestResult(TestResult.FAIL_Conf);
                                qITest.AddTest(reqITest2, true);
                            }
                        }
                        else
                        {
                            reqITest1.UpdateTestResult(TestResult.FAIL_Conf);
                            reqITest1.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                            qITest.AddTest(reqITest1, true);
                        }
                    }
                    else
                    {
                        reqITest1.UpdateTestDesc("Tester unable to send EPT packets,Verify the setup and re run");
                        reqITest1.UpdateTestResult(TestResult.FAIL_Conf);
                        qITest.AddTest(reqITest1, true);
                    }
                }
                else
                {
                    reqITest1.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                    reqITest1.UpdateTestResult(TestResult.FAIL_Conf);
                    qITest.AddTest(reqITest1, true);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged with the test id. Sub-results added to qITest
                // before the throw stay there, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return bret;
        }

        /// <summary>
        /// Builds the two-entry list that waitforvalidMsgs watches: first the ping frequency
        /// response, then the EPT packet. The two entries are numbered 1 and 2, and each carries
        /// operator texts for the received and not-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> locStatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement element1 = new StatusMessageElement(MsgType.PingFrequency_Response, false, 1, MsgDecodedEnum.Optional_bit_0_ping);
            element1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            element1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            locStatusMsgs.Add(element1);
            StatusMessageElement element2 = new StatusMessageElement(MsgType.End_Power_Transfer, false, 2, MsgDecodedEnum.Optional_bit_0_ping);
            element2.strReceivedExpData = "Tester sent EPT/rst data packet.";
            element2.strNotreceivedExpData = "Tester yet to send EPT/rst, please adjust the coil!";
            locStatusMsgs.Add(element2);
            return new StatusMessage(locStatusMsgs, 2);
        }

        #endregion Methods
    }
}
