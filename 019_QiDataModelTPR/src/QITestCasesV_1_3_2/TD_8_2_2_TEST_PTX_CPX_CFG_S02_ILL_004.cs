/*
 * Runs the RP8 illegal-packet case on the primary coil and then grades the capture.
 * ExecuteTestcase sets up phase 2 full WPT for section 8 and prompts the operator to start power
 * transfer and then to trigger the packet. It waits for an 8-bit Received Power packet and keeps
 * the captured messages in a QIvalidationhelper. ValidateTest, called afterwards, finds that
 * packet in the power transfer phase, requires its TXstate field to be 0x63, and times termination
 * from the first later coil-voltage assertion or coil-off message.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// The caller must assign testCase before ExecuteTestcase or ValidateTest runs, because both
    /// read it directly.
    /// </summary>
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_004 : iTestCase
    {
        public TestCaseDetails testCase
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
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// The constructor fills this link, the ObjComm setter may swap it, and all tester and
        /// helper calls use it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// This list is the hand-off from ExecuteTestcase to ValidateTest; only its first entry is
        /// graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;


        /// <summary>
        /// Starting with an empty list, not null, lets ValidateTest report FAIL cleanly for a case
        /// that never ran.
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_004()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

      
        public bool ExecuteTestcase()
        {
           
            bool mRetVal = false;

            // Start_Service runs even for an unselected case, and Stop_Service is reached on both
            // paths.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);


            // When the case is not selected, nothing is captured, and ValidateTest later takes its
            // FAIL branch.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
               
                List<byte> features = new List<byte>();
               // The decoded feature bytes for this enum entry overwrite the empty list just
               // created.
               features= ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_004);

                // This setup precedes the two prompts, which must come in this order: start power
                // transfer, then trigger RP8.
                ObjComm.StartTestCase_V_1_3((int)Phase_Type.Phase_2_Full_WPT, CoilType.Primary, SectionID.ID_8, false, true, features, false, -1, true, 0, false, false, -1);

                // INITIATE WPT WITH DEMO CFG_0 FROM PTU TO MAKE ENGERY TRANSFER		
                ObjComm.Pol_UserInteractions(TestAction.TD_8_2_2_INITIATE_WPT_WITH_DEMO_CFG_0, CoilType.Primary,true,true,false);

                // Trigger ILL_004.
                ObjComm.Pol_UserInteractions(TestAction.TD_8_2_2_TRIGGER_ILLEGAL_PACKET, CoilType.Primary, true, true, false);

                // The return value is not examined, so a capture is stored below even after an
                // unsuccessful wait.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // This stored entry, sub-test 1 on the primary coil, is what ValidateTest grades.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.SubTest_1, CoilType.Primary));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return mRetVal;
        }

        public bool ValidateTest()
        {
            bool mRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                mRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After grading, the result object's current TestResult is fed back through
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                // An empty capture list yields FAIL and a message asking the operator to check the
                // setup.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return mRetVal;
        }

        /// <summary>
        /// Adds the packet check, and the timing check when a packet is found, to qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool mRetVal = false;
            try
            {
                QITestResult tr = new QITestResult("TD_8_2_2 : Verify RP8 packet", 1);
                QITestResult tr_Timing = new QITestResult("TD_8_2_2 : Measure T_terminate");
                // A null phase sends grading to the termination helper in the last branch.
                QIPhaseControl qIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Phase_3_Power_Transfer);
                if (qIphase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase, MsgType._8_bit_Received_Power, 0);
                    if (Illegal_pkt != null)
                    {
                        // TXstate is the decoded field that decides the RP8 packet check.
                        QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.TXstate);
                        // This is to Map coordinates on to Data Pkt in Auto Run table and PTU
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tr, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // The check needs exactly 0x63, which is 99 decimal: a TXstate of 99
                        // passes and 98 fails, and timing is measured in both cases.
                        if (element.ParamValue == 0x63)
                           {
                                tr.UpdateTestResult(TestResult.PASS);
                                tr.UpdateTestDesc("Tester sent RP8 data packet with payload as 0x63 at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.timer_1ms_tick));
                                qITest.AddTest(tr);

                            }
                            else
                            {
                                tr.UpdateTestResult(TestResult.FAIL);
                                tr.UpdateTestDesc("Tester unable to send RP8 data packet with 0x63 as payload at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.timer_1ms_tick));
                                qITest.AddTest(tr);

                            }


                            // The first coil-voltage assertion, in list order, that starts after
                            // the packet supplies the end time. For a packet at 2000 with
                            // assertions at 1900 and 2040, the one at 2040 is used.
                            AssersionMsg coilVtg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CoilVoltage && x.dStartTime > Illegal_pkt.dStartTime);
                            if (coilVtg != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(tr_Timing, coilVtg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // If no such assertion exists, the first later internal coil-off
                                // message is used instead.
                                QIMsg msg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.COIL_OFF_Internal && x.dStartTime > Illegal_pkt.dStartTime);
                                if (msg != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(tr_Timing, msg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // When neither is present, the timing result is inconclusive,
                                    // not FAIL.
                                    tr_Timing.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    tr_Timing.UpdateTestResult(TestResult.TestResultinConclusive);
                                }
                            }
                            // tr_Timing is added whatever the payload outcome was.
                            qITest.AddTest(tr_Timing);
                      }
                    else
                    {
                        // When the phase contains no RP8 packet, tr alone is added, as FAIL.
                        tr.UpdateTestResult(TestResult.FAIL);
                        tr.UpdateTestDesc("Tester unable to send RP8 data packet,Verify the setup and re run.");
                        qITest.AddTest(tr);

                    }
                }
                else
                {
                    // When no phase is found, the helper checks termination using the expected
                    // 8-bit Received Power length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(tr, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType._8_bit_Received_Power));
                    qITest.AddTest(tr);

                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test ID, and sub-results not yet added are
                // discarded.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return mRetVal;
        }




        /// <summary>
        /// Describes the one packet waitforvalidMsgs watches for, 8-bit Received Power, with the
        /// operator texts for the received and pending cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messagesToupdate = new List<StatusMessageElement>();

            StatusMessageElement statusMsg = new StatusMessageElement(MsgType._8_bit_Received_Power, false, 1, MsgDecodedEnum.not_applicable);
            statusMsg.strReceivedExpData = "Tester sent RP8 data packet.";
            statusMsg.strNotreceivedExpData = "Tester yet to send RP8 data packet, please adjust the coil!";
            messagesToupdate.Add(statusMsg);

            StatusMessage statusMsgs = new StatusMessage(messagesToupdate, 1);

            return statusMsgs;
        }
    }
}
