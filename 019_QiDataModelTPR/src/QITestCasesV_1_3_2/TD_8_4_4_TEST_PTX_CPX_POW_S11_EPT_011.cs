/*
 * Runs and judges a Qi test case in which the tester repeatedly sends End Power Transfer packets
 * whose reason is the end_power_tr value, then checks that the BSUT removes power. ExecuteTestcase
 * opens the tester service and puts the one-packet list in a timed loop. It runs the HPP coil
 * through power detection, waits on the status list from AddStatusMsgs and saves the captured
 * messages as one QIvalidationhelper. ValidateTest consumes that helper afterwards, adding
 * sub-results for the EPT reason, EPT timing and T-terminate to the case's result object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

using AppFrameWork;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_011 : iTestCase
    {

        #region Members

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// One helper is appended per selected ExecuteTestcase call. Validation reads only the
        /// first.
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
        /// The comm config is fetched with false, and the helper list starts empty, so validation
        /// without a prior selected run reports FAIL_Conf.
        /// </summary>
        public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_011()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bret = false;
            // The decoded-display and log-capture modes are combined with a bitwise OR. The
            // matching Stop_Service call runs even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, (int)(QI_TesterCommCfg.ApplicationMode.QI_APP_DISPLAY_DECODED |
                                                                      QI_TesterCommCfg.ApplicationMode.QI_APP_CAPTURE_LOGS));
            // An unselected case loops nothing and stores no helper, which leads ValidateTest into
            // its FAIL_Conf branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region Loop Ept/rep data detect phase
                List<QiPacket> lstpackets = new List<QiPacket>();//0x05 0x02
                QiPacket packet = new QiPacket(5, 0,
                                               (byte)QiBaseConstants.EPT_packet_type.end_power_tr, bCRC16: false, bSendAsIs: false);
                // The payload is the single end_power_tr reason byte, the value ValidateTest later
                // expects in the decoded EPT_Reason.
                packet.payload = new List<byte> { (byte)QiBaseConstants.EPT_Reason_type.end_power_tr };
                packet.PreambleCount = 0;
                lstpackets.Add(packet);// 0x02
                // Previous tester state is cleared first, then the packet loop is set, then the
                // case is started on section_4.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Mode_0, lstpackets);
                ObjComm.StartTestCase_V_1_3(4, CoilType.HPP, SectionID.section_4, false,
                                  false, null);
                #endregion
                #region On power Detects waiting for valid msgs
                ObjComm.Pol_UserInteractions(TestAction.Auto, CoilType.HPP);
                ObjComm.Pol_UserInteractions(TestAction.OnPowerDetects, CoilType.HPP);
                // Waits on the two status entries, ping response and EPT, using the one-minute
                // delay from QITimingParameters.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay,
                                         ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The updated messages are captured after the wait and stored tagged PTx_DET_SS on
                // HPP.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                                                              ComplianceSubtestEnum.PTx_DET_SS, CoilType.HPP));

                #endregion


            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            // bret stays false in this method; the captured data is passed on through
            // qIvalidationhelpers instead.
            return bret;
        }

        public bool ValidateTest()
        {
            bool bret = false;

            if (qIvalidationhelpers.Count > 0)
            {
                bret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The aggregate TestResult is written back once the sub-tests are in place.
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
        /// Checks in sequence: the power-detection phase with EPT, a Ready_For_Power_Transfer
        /// packet, the first EPT's reason, the timing of all EPTs, then a following LOOKError phase
        /// and T-terminate. Each missing element fails reqITest1 or reqITest2 with FAIL_Conf.
        /// Sub-results are added in the order 1, 3, 2, and false is returned throughout.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bret = false;

            try
            {
                QITestResult reqITest1 = new QITestResult("TD_8_4_4 : Verify EPT/rep packet", 1);
                QITestResult reqITest2 = new QITestResult("TD_8_4_4 : Verify T-terminate", 2);
                QITestResult reqITest3 = new QITestResult("TD_8_4_4 : Measure timing of EPT/rep packet", 3);
                double t_terminate = 0;
                QIPhaseControl iEPT_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.OnPowerDetection,
                                                                                        0, 5, MsgType.End_Power_Transfer);
                if (iEPT_phase != null)
                {
                    // The Ready_For_Power_Transfer packet at index 1 is only tested for presence;
                    // its absence stops validation with a setup message.
                    QIMsg valid_pack = ObjComm.objhelper.GetExpectedPacketfromPhase(iEPT_phase, MsgType.Ready_For_Power_Transfer, 1);
                    if (valid_pack != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(iEPT_phase, MsgType.End_Power_Transfer, 0);
                        if (Illegal_pkt != null)
                        {
                            QIMsgElement EPTReason = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.EPT_Reason);
                            ModuleHelper.ModuleHelperTPR.Map_TestResult_Index_Timing(reqITest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            // The reason must equal the end_power_tr constant looped by
                            // ExecuteTestcase for PASS; a different decoded reason gives
                            // FAIL_Conf.
                            if (EPTReason.ParamValue == (int)QiBaseConstants.EPT_Reason_type.end_power_tr)
                            {

                                reqITest1.UpdateTestResult(TestResult.PASS);
                                reqITest1.UpdateTestDesc("Tester sent EPT/rep data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO));
                            }
                            else
                            {
                                reqITest1.UpdateTestResult(TestResult.FAIL_Conf);
                                reqITest1.UpdateTestDesc("Tester unable to send EPT/rep data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO));
                            }
                            qITest.AddTest(reqITest1, true);
                            List<QIMsg> lstEPTs = iEPT_phase.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer);
                            // Switching to the last EPT makes the T-terminate searches start after
                            // the final EPT sent, not the first.
                            if (lstEPTs.Count > 0) Illegal_pkt = lstEPTs.Last(); else Illegal_pkt = null;
                            reqITest3.UpdateTestDesc("Tester sent " + lstEPTs.Count.ToString() + " consecutive EPT packets.");
                            // All EPTs in the phase are checked for consecutive spacing against
                            // the two given limits, with the outcome on reqITest3.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(reqITest3, lstEPTs,
                                    5000,
                                    3000);

                            qITest.AddTest(reqITest3, true);
                            //Verify Power Detach               
                            QIPhaseControl iselect_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.LOOKError,
                                                                                         iEPT_phase.index, 1, MsgType.LDC);
                            // Without a LOOKError phase holding LDC after the EPT phase, reqITest2
                            // fails as power not removed.
                            if (iselect_phase != null)
                            {
                                //Verify T_terminate
                                QIMsg resume_Ldc_100percent = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 &&
                                (x.dStartTime > Illegal_pkt.dStartTime));
                                // An assertion of type 0x1009 later than the last EPT is preferred
                                // for T-terminate. The 4066 message is used only when no such
                                // assertion exists.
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
                                // When resume_Ldc_100percent is null the previous ping and its
                                // start time stay null, so reqITest2 is still added below.
                                QIMsg prevping = resume_Ldc_100percent == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false,
                                                    MsgType.Digital_Ping, MsgCategory.Ping, 0, resume_Ldc_100percent.iMsgInd);
                                double? highStart = resume_Ldc_100percent?.dStartTime;
                                double? lowStart = prevping?.dStartTime;
                                // Lifted subtraction: null if either start time is missing, and
                                // then the > test below is false.
                                double? highLowHigh = highStart - lowStart;
                                double highHigh = 60;
                                // Example: a resume at 70.5 and the preceding ping at 5.0 differ
                                // by 65.5, exceeding 60, so reqITest2 is overwritten with
                                // FAIL_Conf and given both times.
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
                                // The EPT phase was found but no later LOOKError phase with LDC.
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
                // Logs the exception with the test id; results already added to qITest remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return bret;
        }

        /// <summary>
        /// Returns the status list for waitforvalidMsgs: the ping frequency response first, then
        /// the EPT packet, numbered 1 and 2, each with received and not-received texts for the
        /// operator.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> locStatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement element1 = new StatusMessageElement(MsgType.PingFrequency_Response, false, 1, MsgDecodedEnum.Optional_bit_0_ping);
            element1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            element1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            locStatusMsgs.Add(element1);
            StatusMessageElement element2 = new StatusMessageElement(MsgType.End_Power_Transfer, false, 2, MsgDecodedEnum.Optional_bit_0_ping);
            element2.strReceivedExpData = "Tester sent EPT/rep data packet.";
            element2.strNotreceivedExpData = "Tester yet to send EPT/rep, please adjust the coil!";
            locStatusMsgs.Add(element2);
            return new StatusMessage(locStatusMsgs, 2);
        }

        #endregion Methods
    }
}
