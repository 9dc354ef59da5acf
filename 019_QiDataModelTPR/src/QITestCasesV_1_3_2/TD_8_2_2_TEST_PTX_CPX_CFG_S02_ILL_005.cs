/*
 * Runs the CHS illegal-packet case on the primary coil and then grades it. ExecuteTestcase sets up
 * phase 2 full WPT for section 8 and prompts the operator to start power transfer, then to trigger
 * the packet. It waits for a Charge Status packet and stores the captured messages. ValidateTest
 * must follow: it locates that packet in the power transfer phase, requires a ChargeStatus field
 * of 0x52, and measures T_terminate from the first coil-voltage assertion or coil-off message
 * after the packet.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be assigned before either ExecuteTestcase or ValidateTest is called, because
    /// both use it directly.
    /// </summary>
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_005 : iTestCase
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
        /// Assigned in the constructor and replaceable through ObjComm, this link carries every
        /// service, prompt and helper call.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captures written by ExecuteTestcase are read back by ValidateTest, which grades index 0
        /// only.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;


        /// <summary>
        /// With an empty list in place, a case that was never executed reaches ValidateTest's FAIL
        /// branch instead of a null reference.
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_005()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

      
        public bool ExecuteTestcase()
        {
           
            bool mRetVal = false;

            // The service opens even when the case is unselected, and Stop_Service closes it
            // either way.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);


            // Skipping an unselected case leaves the list empty, so the case later reports FAIL.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
               
                List<byte> features = new List<byte>();
               // The feature bytes are decoded from this case's enum entry and replace the
               // placeholder list.
               features= ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_005);

                // Setup must precede the prompts, and power transfer must be started before the
                // CHS trigger.
                ObjComm.StartTestCase_V_1_3((int)Phase_Type.Phase_2_Full_WPT, CoilType.Primary, SectionID.ID_8, false, true, features, false, -1, true, 0, false, false, -1);

                // INITIATE WPT WITH DEMO CFG_0 FROM PTU TO MAKE ENGERY TRANSFER		
                ObjComm.Pol_UserInteractions(TestAction.TD_8_2_2_INITIATE_WPT_WITH_DEMO_CFG_0, CoilType.Primary,true,true,false);

                // Trigger ILL_005.
                ObjComm.Pol_UserInteractions(TestAction.TD_8_2_2_TRIGGER_ILLEGAL_PACKET, CoilType.Primary, true, true, false);

                // Nothing checks this result, so the capture below is stored even if the Charge
                // Status packet never appeared.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is stored as sub-test 1 for the primary coil and is graded by
                // ValidateTest.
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

                // Once grading is done, the result object's current TestResult is written back
                // through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                // No capture means FAIL, with a message to verify the setup.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return mRetVal;
        }

        /// <summary>
        /// Produces the packet check tr and the timing check tr_Timing and appends the ones that
        /// apply to qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool mRetVal = false;
            try
            {
                QITestResult tr = new QITestResult("TD_8_2_2 : Verify CHS packet", 1);
                QITestResult tr_Timing = new QITestResult("TD_8_2_2 : Measure T_terminate");
                // If the power transfer phase is absent, the termination helper in the last branch
                // grades instead.
                QIPhaseControl qIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Phase_3_Power_Transfer);
                if (qIphase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase, MsgType.Charge_Status, 0);
                    if (Illegal_pkt != null)
                    {
                        // The ChargeStatus decoded field is what the CHS packet check compares.
                        QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.ChargeStatus);

                        ModuleHelperTPR.Map_TestResult_Index_Timing(tr, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
   
                            // The check requires exactly 0x52, which is 82 decimal: 82 passes and
                            // 81 fails, and the timing check runs after either outcome.
                            if (element.ParamValue == 0x52)
                            {
                                tr.UpdateTestResult(TestResult.PASS);
                                tr.UpdateTestDesc("Tester sent CHS data packet with charge status value as 0x52 at" + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.timer_1ms_tick));
                                qITest.AddTest(tr);

                            }
                            else
                            {
                                tr.UpdateTestResult(TestResult.FAIL);
                                tr.UpdateTestDesc("Tester unable to send CHS data packet with 0x52 as charge status value at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.timer_1ms_tick));
                                qITest.AddTest(tr);

                            }


                            // The end time comes from the first coil-voltage assertion, in list
                            // order, that starts after the packet. With a packet at 800 and
                            // assertions at 750 and 815, the one at 815 is chosen.
                            AssersionMsg coilVtg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CoilVoltage && x.dStartTime > Illegal_pkt.dStartTime);
                            if (coilVtg != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(tr_Timing, coilVtg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // When there is no later assertion, the first later internal
                                // coil-off message is used.
                                QIMsg msg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.COIL_OFF_Internal && x.dStartTime > Illegal_pkt.dStartTime);
                                if (msg != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(tr_Timing, msg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // When neither end point exists, the timing is recorded as
                                    // inconclusive.
                                    tr_Timing.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    tr_Timing.UpdateTestResult(TestResult.TestResultinConclusive);
                                }
                            }
                            // The timing result is added regardless of whether the payload check
                            // passed.
                            qITest.AddTest(tr_Timing);
                    }
                    else
                    {
                        // When the phase holds no Charge Status packet, only tr is added, as FAIL.
                        tr.UpdateTestResult(TestResult.FAIL);
                        tr.UpdateTestDesc("Tester unable to send CHS data packet,Verify the set up and re run");
                        qITest.AddTest(tr);

                    }
                }
                else
                {
                    // With no phase, termination is graded by the helper using the expected Charge
                    // Status message length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(tr, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Charge_Status));
                    qITest.AddTest(tr);

                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test ID, and sub-results that were not yet
                // added are lost.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return mRetVal;
        }




        /// <summary>
        /// Describes the single packet awaited by waitforvalidMsgs, Charge Status, with operator
        /// texts for the arrived and not-yet-arrived cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messagesToupdate = new List<StatusMessageElement>();
           
            StatusMessageElement statusMsg = new StatusMessageElement(MsgType.Charge_Status, false, 1, MsgDecodedEnum.not_applicable);
            statusMsg.strReceivedExpData = "Tester sent CHS data packet.";
            statusMsg.strNotreceivedExpData = "Tester yet to send CHS data packet, please adjust the coil!";
            messagesToupdate.Add(statusMsg);

            StatusMessage statusMsgs = new StatusMessage(messagesToupdate, 1);

            return statusMsgs;
        }
    }
}
