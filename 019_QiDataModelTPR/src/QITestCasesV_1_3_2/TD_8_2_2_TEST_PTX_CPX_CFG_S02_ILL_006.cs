/*
 * Runs the PCH illegal-packet case on the primary coil and then grades it. ExecuteTestcase sets up
 * phase 2 full WPT for section 8 and prompts the operator to start power transfer and then to
 * trigger the packet. It waits for a Power Control Hold-off packet and stores the capture.
 * ValidateTest, called afterwards, searches the full WPT phase rather than the power transfer
 * phase, requires a PchTimeExpired field of 0x0A, and times termination from the first later
 * coil-voltage assertion or coil-off message.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// The caller has to assign testCase before calling ExecuteTestcase or ValidateTest, since both
    /// dereference it.
    /// </summary>
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_006 : iTestCase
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
        /// The constructor sets this link and the ObjComm setter can override it; all tester and
        /// helper calls go through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends captures here, and ValidateTest grades only the first one.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;


        /// <summary>
        /// An empty list, rather than null, lets ValidateTest report FAIL when nothing was run.
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_006()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

      
        public bool ExecuteTestcase()
        {
            bool mRetVal = false;

            // The service starts for selected and unselected cases alike, and Stop_Service closes
            // it on both paths.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);


            // An unselected case captures nothing, so the grading step falls to its FAIL branch.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
               
                List<byte> features = new List<byte>();
               // The placeholder list is replaced by the feature bytes decoded for this case.
               features= ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_006);

                // Setup precedes the prompts, and power transfer has to be started before the PCH
                // trigger.
                ObjComm.StartTestCase_V_1_3((int)Phase_Type.Phase_2_Full_WPT, CoilType.Primary, SectionID.ID_8, false, true, features, false, -1, true, 0, false, false, -1);

                // INITIATE WPT WITH DEMO CFG_0 FROM PTU TO MAKE ENGERY TRANSFER		
                ObjComm.Pol_UserInteractions(TestAction.TD_8_2_2_INITIATE_WPT_WITH_DEMO_CFG_0, CoilType.Primary,true,true,false);

                // Trigger ILL_006.
                ObjComm.Pol_UserInteractions(TestAction.TD_8_2_2_TRIGGER_ILLEGAL_PACKET, CoilType.Primary, true, true, false);

                // The outcome of this wait is ignored, so a capture is stored even when no PCH
                // packet arrived.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // This entry, sub-test 1 on the primary coil, is the one ValidateTest examines.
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

                // After grading, the result object's current TestResult is re-applied through
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                // An empty capture list is graded FAIL, with a hint to verify the setup and
                // re-run.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return mRetVal;
        }

        /// <summary>
        /// Builds tr for the packet and tr_Timing for termination and appends the applicable ones
        /// to qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool mRetVal = false;
            try
            {
                QITestResult tr = new QITestResult("TD_8_2_2 : Verify Illegal PCH packet", 1);
                QITestResult tr_Timing = new QITestResult("TD_8_2_2 : Measure T_terminate");
                // Unlike the other illegal-packet cases, the PCH packet is looked up in the full
                // WPT phase; a null phase sends grading to the last branch.
                QIPhaseControl qIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Phase_2_Full_WPT);
                if (qIphase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase, MsgType.Power_Control_Hold_off, 0);
                    if (Illegal_pkt != null)
                    {
                        // The PchTimeExpired decoded field decides the PCH packet check.
                        QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.PchTimeExpired);

                        ModuleHelperTPR.Map_TestResult_Index_Timing(tr, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
   
                            // Only exactly 0x0A, which is 10 decimal, passes: a value of 10 passes
                            // and 11 fails, and timing is measured after either outcome.
                            if (element.ParamValue == 0x0A)
                            {
                                tr.UpdateTestResult(TestResult.PASS);
                                tr.UpdateTestDesc("Tester sent PCH data packet with PCH time as 0x0A at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.timer_1ms_tick));
                                qITest.AddTest(tr);

                            }
                            else
                            {
                                tr.UpdateTestResult(TestResult.FAIL);
                                tr.UpdateTestDesc("Tester unable to send PCH data packet with PCH time as 0x0A at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.timer_1ms_tick));
                                qITest.AddTest(tr);

                            }


                            // The end time is taken from the first coil-voltage assertion, in list
                            // order, that starts after the packet. For a packet at 3000 and
                            // assertions at 2990 and 3020, the one at 3020 is used.
                            AssersionMsg coilVtg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CoilVoltage && x.dStartTime > Illegal_pkt.dStartTime);
                            if (coilVtg != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(tr_Timing, coilVtg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // Without such an assertion, the first later internal coil-off
                                // message is the end point.
                                QIMsg msg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.COIL_OFF_Internal && x.dStartTime > Illegal_pkt.dStartTime);
                                if (msg != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(tr_Timing, msg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // When both are missing, the timing outcome is inconclusive
                                    // rather than FAIL.
                                    tr_Timing.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    tr_Timing.UpdateTestResult(TestResult.TestResultinConclusive);

                                }
                            }
                            // tr_Timing is appended whatever the payload check decided.
                            qITest.AddTest(tr_Timing);


                    }
                    else
                    {
                        // When the phase has no Power Control Hold-off packet, only tr is added,
                        // as FAIL.
                        tr.UpdateTestResult(TestResult.FAIL);
                        tr.UpdateTestDesc("Tester unable to send PCH data packet,Verify the set up and re run");
                        qITest.AddTest(tr);

                    }
                }
                else
                {
                    // With no phase, the helper grades termination using the expected Power
                    // Control Hold-off length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(tr, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Power_Control_Hold_off));
                    qITest.AddTest(tr);

                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test ID, and sub-results not yet appended are
                // dropped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return mRetVal;
        }


        /// <summary>
        /// Describes the single packet awaited by waitforvalidMsgs, Power Control Hold-off, along
        /// with the operator texts for the received and pending states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messagesToupdate = new List<StatusMessageElement>();
           

            StatusMessageElement statusMsg = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 1, MsgDecodedEnum.not_applicable);
            statusMsg.strReceivedExpData = "Tester sent PCH data packet.";
            statusMsg.strNotreceivedExpData = "Tester yet to send PCH data packet, please adjust the coil!";
            messagesToupdate.Add(statusMsg);

            StatusMessage statusMsgs = new StatusMessage(messagesToupdate, 1);

            return statusMsgs;
        }
    }
}
