/*
 * Runs one illegal-packet case on the primary coil and then grades what was captured.
 * ExecuteTestcase starts the tester service and sets up phase 2 full WPT for section 8. It then
 * prompts the operator to start power transfer and, after that, to trigger the illegal End Power
 * Transfer packet, and it stores the captured messages in a QIvalidationhelper. ValidateTest must
 * run afterwards: it grades the first stored helper, checks that the packet's Reserved field is
 * zero, and measures T_terminate from the first coil-voltage assertion or coil-off message after
 * the packet.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Both ExecuteTestcase and ValidateTest dereference testCase, so the caller must assign it
    /// before calling either one.
    /// </summary>
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_003 : iTestCase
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
        /// This link is set in the constructor and can be replaced through ObjComm; every service,
        /// prompt and helper call below goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase fills this list and ValidateTest reads it; ValidateTest grades only
        /// index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;


        /// <summary>
        /// Creating the list here means ValidateTest sees Count 0, rather than null, when the case
        /// was never run.
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

      
        public bool ExecuteTestcase()
        {
           
            bool mRetVal = false;

            // The service is started whether or not the case is selected, and Stop_Service closes
            // it on both paths.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);


            // An unselected case skips the whole sequence, so the list stays empty and
            // ValidateTest reports FAIL.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
               
                List<byte> features = new List<byte>();
               // The empty list created above is replaced by the feature bytes decoded for this
               // case's enum entry.
               features= ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_003);

                // Setup comes before both operator prompts, and the trigger prompt comes only
                // after power transfer has been started.
                ObjComm.StartTestCase_V_1_3((int)Phase_Type.Phase_2_Full_WPT, CoilType.Primary, SectionID.ID_8, false, true, features, false, -1, true, 0, false, false, -1);

                // INITIATE WPT WITH DEMO CFG_0 FROM PTU TO MAKE ENGERY TRANSFER		
                ObjComm.Pol_UserInteractions(TestAction.TD_8_2_2_INITIATE_WPT_WITH_DEMO_CFG_0, CoilType.Primary,true,true,false);

                // Trigger ILL_003.
                ObjComm.Pol_UserInteractions(TestAction.TD_8_2_2_TRIGGER_ILLEGAL_PACKET, CoilType.Primary, true, true, false);

                // The result of this wait is not checked, so the next line captures messages even
                // if the packet never arrived.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured set is stored as sub-test 1 on the primary coil.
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

                // Once the overload has added its sub-tests, the object's own current TestResult
                // is passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                // With no capture at all, for example an unselected run, the result is FAIL with a
                // re-run hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return mRetVal;
        }

        /// <summary>
        /// Builds the packet check tr and the timing check tr_Timing, and adds to qITest whichever
        /// of them apply.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool mRetVal = false;
            try
            {
                QITestResult tr = new QITestResult("TD_8_2_2 : Verify EPT packet", 1);
                QITestResult tr_Timing = new QITestResult("TD_8_2_2 : Measure T_terminate");
                // If no power transfer phase is found, the fallback at the bottom grades the
                // capture instead.
                QIPhaseControl qIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Phase_3_Power_Transfer, 0, 1);
                if (qIphase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase, MsgType.End_Power_Transfer, 0);
                    if (Illegal_pkt != null)
                    {
                        QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Reserved);

                        // This is to Map coordinates on to Data Pkt in Auto Run table and PTU
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tr, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // Only a Reserved value of exactly 0 passes, and the timing check below
                        // runs on both outcomes.
                        if (element.ParamValue == 0)
                        {
                                tr.UpdateTestResult(TestResult.PASS);
                                tr.UpdateTestDesc("Tester sent EPT/null data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.timer_1ms_tick));
                                qITest.AddTest(tr);

                            }
                            else
                            {
                                tr.UpdateTestResult(TestResult.FAIL);
                                tr.UpdateTestDesc("Tester unable to send EPT/null data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.timer_1ms_tick));
                                qITest.AddTest(tr);

                            }


                            // The end point is the first coil-voltage assertion, in list order,
                            // that starts after the packet. For a packet at 1500 and assertions at
                            // 1200 and 1530, the one at 1530 is used.
                            AssersionMsg coilVtg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CoilVoltage && x.dStartTime > Illegal_pkt.dStartTime);
                            if (coilVtg != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(tr_Timing, coilVtg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // If there is no later coil-voltage assertion, the first later
                                // internal coil-off message serves as the end point.
                                QIMsg msg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.COIL_OFF_Internal && x.dStartTime > Illegal_pkt.dStartTime);
                                if (msg != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(tr_Timing, msg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // With neither end point found, the timing is marked
                                    // inconclusive rather than FAIL.
                                    tr_Timing.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    tr_Timing.UpdateTestResult(TestResult.TestResultinConclusive);
                                }
                            }
                            qITest.AddTest(tr_Timing);
                    }
                    else
                    {
                        // When the phase exists but holds no End Power Transfer packet, only tr is
                        // added, as FAIL, and no timing result is recorded.
                        tr.UpdateTestResult(TestResult.FAIL);
                        tr.UpdateTestDesc("Tester unable to send EPT packet,Verify the setup and re run ");
                        qITest.AddTest(tr);

                    }
                }
                else
                {
                    // When the phase is missing, grading passes to the helper with the expected
                    // End Power Transfer length, and tr is added with whatever result it set.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(tr, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.End_Power_Transfer));
                    qITest.AddTest(tr);

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test ID, and any sub-result not yet added when
                // one occurs is lost.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return mRetVal;
        }




        /// <summary>
        /// Describes the single packet that waitforvalidMsgs waits for, End Power Transfer, with
        /// operator texts for the received and not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messagesToupdate = new List<StatusMessageElement>();

            StatusMessageElement statusMsg = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.not_applicable);
            statusMsg.strReceivedExpData = "Tester sent EPT data packet.";
            statusMsg.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
            messagesToupdate.Add(statusMsg);

            StatusMessage statusMsgs = new StatusMessage(messagesToupdate, 1);

            return statusMsgs;
        }
    }
}
