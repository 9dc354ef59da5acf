/*
 * Runs the section 02 primary-coil scenario in which the tester sends an illegal ADC (auth data
 * record) packet, then checks that the packet appeared and measures the device's T_terminate.
 * ExecuteTestcase configures the illegal packets, walks the operator prompts, waits for the ADC
 * packet and stores a QIvalidationhelper snapshot. ValidateTest runs afterwards on the first
 * snapshot. It searches the regulation phase rather than the out-of-regulation phase, and passes
 * the packet check on presence alone. Termination is timed from a later FWassersionMsgs entry or,
 * failing that, a later Read_PRU_Dynamic_Values_Req message.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    using AppFrameWork;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;

    internal class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_016 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// This list is empty until ExecuteTestcase runs for a selected test.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_016()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this._qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Always called first, so Stop_Service below has a matching start on both paths.
            this.ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, 0xdf);
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> illegalpackets = new List<byte>();
                // The two flags are OR-combined into one enum value, and EnumDecodeV_1_3 converts
                // it into the byte list for the tester.
                illegalpackets = this.ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ILL_5_16_24_25_RFU | AdditionalTestcasesEnum_V_1_3.ILL_15, -1);
                this.ObjComm.StartTestCase_V_1_3(2, CoilType.PrimaryCoil, SectionID.Section02, false, true, illegalpackets, false, -1, true, 0, false, false, -1);
                this.ObjComm.Pol_UserInteractions(TestAction.ExecutingTest, CoilType.PrimaryCoil, true, true, false);
                // The operator prompts must happen in this order, before waiting for messages.
                this.ObjComm.Pol_UserInteractions(TestAction.FinishedScanning, CoilType.PrimaryCoil, true, true, false);
                // Blocks until the ADC packet condition from AddStatusMsgs is met or
                // _1_MinutesDelay runs out.
                this.ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._1_MinutesDelay, this.ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
                // The captured messages are frozen into the single snapshot that ValidateTest will
                // grade.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ALL_SubText, CoilType.PrimaryCoil));
            }
            this.ObjComm.Stop_Service(this.testCase.TestId.ToString(), null, false);
            return flag;
        }

        /// <summary>
        /// Grades qIvalidationhelpers[0] only, then writes back the TestResult the object holds.
        /// </summary>
        public bool ValidateTest()
        {
            bool flag = false;
            if (this.qIvalidationhelpers.Count > 0)
            {
                flag = this.ValidateTest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no snapshot, the test is marked Error instead of being graded.
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return flag;
        }

        /// <summary>
        /// Adds tR for the ADC packet and res for T_terminate, or only tR when the phase or the
        /// packet is missing.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool flag = false;
            try
            {
                QIPhaseControl qIPhaseControl;
                QITestResult tR = new QITestResult("TD_8_2_2 : Verify ADC packet", 1);
                QITestResult res = new QITestResult("TD_8_2_2 : Measure T_terminate");
                // Unlike the SRQ and FOD cases, this looks up the regulation phase; if it is
                // absent, the else branch takes over.
                if ((qIPhaseControl = this.ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PowerTransferPhaseRegulationPhase)) != null)
                {
                    QIMsg Illegal_pkt = this.ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.TYPE_25_AUTH_DATA_RECORD, 0);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tR, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // There is no content check: finding the packet in the phase is enough for
                        // PASS.
                        tR.UpdateTestResult(TestResult.PASS);
                        tR.UpdateTestDesc("Tester sent ADC packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MilliSecond), -1);
                        qITest.AddTest(tR, true);
                        // The search still looks for OutOfRegulationPhase entries, taking the
                        // first one in list order that starts after the ADC packet.
                        AssersionMsg assersionpkt = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.OutOfRegulationPhase && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assersionpkt != null)
                        {
                            this.ObjComm.objhelper.GetT_terminatefromCoilVtg(res, assersionpkt, Illegal_pkt, this.ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Used only when no later assertion entry exists.
                            QIMsg OutofReg_pkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Read_PRU_Dynamic_Values_Req && x.dStartTime > Illegal_pkt.dStartTime);
                            if (OutofReg_pkt != null)
                            {
                                this.ObjComm.objhelper.GetT_terminate(res, OutofReg_pkt, Illegal_pkt, this.ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // When no later end point exists, res fails without a measurement.
                                res.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                res.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(res, true);
                    }
                    else
                    {
                        // A missing ADC packet means no timing is attempted.
                        tR.UpdateTestResult(TestResult.Error);
                        tR.UpdateTestDesc("Tester failed to send Auxiliary Data control packet,Verify the setup and rerun", -1);
                        qITest.AddTest(tR, true);
                    }
                }
                else
                {
                    // Uses the auth data record length from EnumHelper to judge termination across
                    // the whole snapshot; only tR is added.
                    this.ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(tR, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.TYPE_25_AUTH_DATA_RECORD));
                    qITest.AddTest(tR, true);
                }
            }
            catch (Exception e)
            {
                // The error is logged and swallowed, so ValidateTest() still writes back whatever
                // result has accumulated.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + e);
            }
            return flag;
        }

        /// <summary>
        /// Defines the awaited ADC/auth data packet and the operator texts shown while waiting.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst = new List<StatusMessageElement>();
            StatusMessageElement _2_McProtectionT3_ = new StatusMessageElement(MsgType.TYPE_25_AUTH_DATA_RECORD, false, 1, MsgDecodedEnum.SIGNAL_STRENGTH_IN_WPT_SSP, null);
            _2_McProtectionT3_.strReceivedExpData = "Tester sent ADC/auth data packet.";
            _2_McProtectionT3_.strNotreceivedExpData = "Tester yet to send ADC/auth data packet, please adjust the coil!";
            lst.Add(_2_McProtectionT3_);
            return new StatusMessage(lst, 1);
        }

        /// <summary>
        /// Must be assigned before either public method runs, because both dereference it.
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return this.testObj;
            }
            set
            {
                this.testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return this._qivalidation;
            }
            set
            {
                this._qivalidation = value;
            }
        }
    }
}
