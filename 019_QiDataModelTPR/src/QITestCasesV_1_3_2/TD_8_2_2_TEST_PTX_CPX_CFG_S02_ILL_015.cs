/*
 * Runs the section 02 primary-coil scenario in which the tester sends an illegal FOD status
 * packet, then grades the packet's support data and the device's T_terminate. ExecuteTestcase
 * arranges the illegal packets, prompts the operator, waits for the FOD packet and stores a
 * QIvalidationhelper snapshot. ValidateTest, called afterwards, uses the first snapshot. It
 * searches the out-of-regulation phase for the packet and measures termination from the first
 * later FWassersionMsgs entry or a later Read_PRU_Dynamic_Values_Req message. Verdicts are written
 * to the test case's TestResultObject.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    using AppFrameWork;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;

    internal class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_015 : iTestCase
    {
        /// <summary>
        /// Provides the tester service, the captured messages, the objhelper lookups and
        /// m_MeasurementObj used for timing.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one snapshot per selected run; an empty list makes ValidateTest report Error.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_015()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this._qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool flag = false;
            this.ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, 0xdf);
            // When the test is not selected, nothing is captured, but the service is still stopped
            // below.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> illegalpackets = new List<byte>();
                // The VC2 flag pair is OR-combined into one enum value and then decoded into the
                // tester's illegal byte list.
                illegalpackets = this.ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ILL_4_11_12_13_24_VC2 | AdditionalTestcasesEnum_V_1_3.ILL_8_VC2, -1);
                this.ObjComm.StartTestCase_V_1_3(2, CoilType.PrimaryCoil, SectionID.Section02, false, true, illegalpackets, false, -1, true, 0, false, false, -1);
                this.ObjComm.Pol_UserInteractions(TestAction.ExecutingTest, CoilType.PrimaryCoil, true, true, false);
                // The FinishedScanning prompt follows ExecutingTest, and only then does the wait
                // begin.
                this.ObjComm.Pol_UserInteractions(TestAction.FinishedScanning, CoilType.PrimaryCoil, true, true, false);
                // The status message from AddStatusMsgs defines the FOD packet as the awaited
                // message, with _1_MinutesDelay as the time limit.
                this.ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._1_MinutesDelay, this.ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
                // Captures the messages present after the wait, tagged for all subtests and the
                // primary coil.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ALL_SubText, CoilType.PrimaryCoil));
            }
            this.ObjComm.Stop_Service(this.testCase.TestId.ToString(), null, false);
            return flag;
        }

        /// <summary>
        /// Only qIvalidationhelpers[0] is graded; the overload's sub-results decide the final
        /// TestResult.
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
                // An empty helper list means no capture took place, so the whole test is marked
                // Error with a rerun hint.
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return flag;
        }

        /// <summary>
        /// Fills qITest with tR for the FOD packet check and, when the packet is found, res for
        /// T_terminate.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool flag = false;
            try
            {
                QIPhaseControl qIPhaseControl;
                QITestResult tR = new QITestResult("TD_8_2_2 : Verify FOD packet", 1);
                QITestResult res = new QITestResult("TD_8_2_2 : Measure T_terminate");
                // If the out-of-regulation phase is missing, the else branch checks termination
                // from the whole snapshot instead.
                if ((qIPhaseControl = this.ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PowerTransferPhaseOutOfRegulationPhase)) != null)
                {
                    QIMsg Illegal_pkt = this.ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.TYPE_22_FOD_STATUS, 0);
                    if (Illegal_pkt != null)
                    {
                        // Reads the FOD_support_data element decoded from the packet.
                        QIMsgElement QTM = this.ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.FOD_support_data);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tR, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // The int literal 0x39 converts to 57.0 for this double comparison, so
                        // only an exact 57.0 passes.
                        if (QTM.DecodedVal == 0x39)
                        {
                            tR.UpdateTestResult(TestResult.PASS);
                            tR.UpdateTestDesc("Tester sent FOD data packet with support data as 0x" + QTM.ParamValue.ToString("X"), -1);
                            qITest.AddTest(tR, true);
                        }
                        else
                        {
                            // A wrong value is recorded as Error, and the timing check below still
                            // runs.
                            tR.UpdateTestResult(TestResult.Error);
                            tR.UpdateTestDesc("Tester sent FOD data packet with support data as 0x" + QTM.ParamValue.ToString("X") + ", expecetd is 0x39", -1);
                            qITest.AddTest(tR, true);
                        }
                        // Only assertion entries that start strictly after the FOD packet count,
                        // and the first match in list order wins.
                        AssersionMsg assersionpkt = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.OutOfRegulationPhase && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assersionpkt != null)
                        {
                            this.ObjComm.objhelper.GetT_terminatefromCoilVtg(res, assersionpkt, Illegal_pkt, this.ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // This fallback end point is the first later
                            // Read_PRU_Dynamic_Values_Req message, timed with GetT_terminate.
                            QIMsg OutofReg_pkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Read_PRU_Dynamic_Values_Req && x.dStartTime > Illegal_pkt.dStartTime);
                            if (OutofReg_pkt != null)
                            {
                                this.ObjComm.objhelper.GetT_terminate(res, OutofReg_pkt, Illegal_pkt, this.ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // When neither later message exists, res is set to FAIL directly.
                                res.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                res.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        // res is added whatever way the timing was decided.
                        qITest.AddTest(res, true);
                    }
                    else
                    {
                        tR.UpdateTestResult(TestResult.Error);
                        tR.UpdateTestDesc("Tester failed to send FOD packet,Verify the setup and rerun", -1);
                        qITest.AddTest(tR, true);
                    }
                }
                else
                {
                    // Uses the FOD status message length from EnumHelper; only tR is reported on
                    // this path.
                    this.ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(tR, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.TYPE_22_FOD_STATUS));
                    qITest.AddTest(tR, true);
                }
            }
            catch (Exception e)
            {
                // Any exception is logged with the test id and not rethrown; qITest keeps the
                // sub-results added so far.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + e);
            }
            return flag;
        }

        /// <summary>
        /// Supplies the condition waitforvalidMsgs waits on: one FOD status element plus the
        /// operator texts for both states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst = new List<StatusMessageElement>();
            StatusMessageElement _2_McProtectionT3_ = new StatusMessageElement(MsgType.TYPE_22_FOD_STATUS, false, 1, MsgDecodedEnum.SIGNAL_STRENGTH_IN_WPT_SSP, null);
            _2_McProtectionT3_.strReceivedExpData = "Tester sent FOD status data packet.";
            _2_McProtectionT3_.strNotreceivedExpData = "Tester yet to send FOD status data packet, please adjust the coil!";
            lst.Add(_2_McProtectionT3_);
            return new StatusMessage(lst, 1);
        }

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

        /// <summary>
        /// ValidateTest reads index 0 of whatever list is assigned here.
        /// </summary>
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
