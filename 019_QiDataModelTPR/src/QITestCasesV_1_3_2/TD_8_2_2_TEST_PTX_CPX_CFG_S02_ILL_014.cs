/*
 * Runs one illegal-packet scenario on the primary coil, section 02, in which the tester sends an
 * SRQ data record, and then grades that packet and the T_terminate time of the device under test.
 * ExecuteTestcase captures messages and stores one QIvalidationhelper built from them.
 * ValidateTest must run afterwards because it reads the first stored helper. Validation finds the
 * out-of-regulation phase, checks the packet's decoded specific request, then times termination
 * from a later FWassersionMsgs entry or, failing that, a later Read_PRU_Dynamic_Values_Req
 * message. Outcomes land in the test case's TestResultObject, not in the boolean returns.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    using AppFrameWork;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;

    internal class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_014 : iTestCase
    {
        /// <summary>
        /// Shared by every step: service start and stop, packet setup, operator prompts, message
        /// capture, and the objhelper used during validation.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Starts empty so that ValidateTest can tell when ExecuteTestcase stored nothing.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_014()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this._qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Starts before the selection check, so the service is started and stopped even for an
            // unselected test.
            this.ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, 0xdf);
            // An unselected test skips capture and leaves the helper list empty, which
            // ValidateTest then reports as Error.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> illegalpackets = new List<byte>();
                // The two flags are combined with bitwise OR into one value, and EnumDecodeV_1_3
                // turns that value into the byte list the tester sends; it replaces the empty list
                // created above.
                illegalpackets = this.ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ILL_4_11_12_13_24 | AdditionalTestcasesEnum_V_1_3.ILL_10, -1);
                this.ObjComm.StartTestCase_V_1_3(2, CoilType.PrimaryCoil, SectionID.Section02, false, true, illegalpackets, false, -1, true, 0, false, false, -1);
                // The ExecutingTest prompt must come before FinishedScanning, and the wait below
                // starts only after both.
                this.ObjComm.Pol_UserInteractions(TestAction.ExecutingTest, CoilType.PrimaryCoil, true, true, false);
                this.ObjComm.Pol_UserInteractions(TestAction.FinishedScanning, CoilType.PrimaryCoil, true, true, false);
                // Waits for the single packet described by AddStatusMsgs, with _1_MinutesDelay as
                // the limit; its texts tell the operator whether the SRQ packet has arrived yet.
                this.ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._1_MinutesDelay, this.ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
                // The snapshot is taken after the wait, so it holds whatever Getupdatedmsgs
                // returns at that moment.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ALL_SubText, CoilType.PrimaryCoil));
            }
            this.ObjComm.Stop_Service(this.testCase.TestId.ToString(), null, false);
            return flag;
        }

        /// <summary>
        /// Grades only the first stored snapshot, so snapshots added by repeated runs are ignored.
        /// </summary>
        public bool ValidateTest()
        {
            bool flag = false;
            if (this.qIvalidationhelpers.Count > 0)
            {
                flag = this.ValidateTest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
                // Writes back the TestResult value the object holds after the overload added its
                // sub-results.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase was not run, the test was unselected, or capture
                // threw before a snapshot was stored.
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return flag;
        }

        /// <summary>
        /// Adds up to two sub-results to qITest: tR for the packet check and res for T_terminate.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool flag = false;
            try
            {
                QIPhaseControl qIPhaseControl;
                QITestResult tR = new QITestResult("TD_8_2_2 : Verify Specific request packet", 1);
                QITestResult res = new QITestResult("TD_8_2_2 : Measure T_terminate");
                // With no out-of-regulation phase in the capture, the packet cannot be located by
                // phase, and the else branch below handles the whole check.
                if ((qIPhaseControl = this.ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PowerTransferPhaseOutOfRegulationPhase)) != null)
                {
                    QIMsg Illegal_pkt = this.ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.TYPE_20_SRQ_DATA_RECORD, 0);
                    if (Illegal_pkt != null)
                    {
                        QIMsgElement QTM = this.ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.SpecificRequest);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tR, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // This is an exact floating-point match; a decoded value of 2.0, for
                        // example, takes the Error branch.
                        if (QTM.DecodedVal == 1.0)
                        {
                            tR.UpdateTestResult(TestResult.PASS);
                            tR.UpdateTestDesc("Tester sent SRQ data packet with request as 0x" + QTM.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MilliSecond), -1);
                            qITest.AddTest(tR, true);
                        }
                        else
                        {
                            // A mismatch is recorded as Error, not FAIL, and T_terminate is still
                            // measured, because the timing code below runs after both branches.
                            tR.UpdateTestResult(TestResult.Error);
                            tR.UpdateTestDesc("Tester sent SRQ data packet with request as 0x" + QTM.ParamValue.ToString("X") + ", expected is 0x01.", -1);
                            qITest.AddTest(tR, true);
                        }
                        // Takes the first OutOfRegulationPhase entry, in list order, that starts
                        // later than the packet. Example: with the packet at 500 ms and entries at
                        // 480 ms and 530 ms, the 530 ms entry is used.
                        AssersionMsg assersionpkt = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.OutOfRegulationPhase && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assersionpkt != null)
                        {
                            this.ObjComm.objhelper.GetT_terminatefromCoilVtg(res, assersionpkt, Illegal_pkt, this.ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // This fallback runs only when no later assertion exists.
                            QIMsg OutofReg_pkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Read_PRU_Dynamic_Values_Req && x.dStartTime > Illegal_pkt.dStartTime);
                            if (OutofReg_pkt != null)
                            {
                                this.ObjComm.objhelper.GetT_terminate(res, OutofReg_pkt, Illegal_pkt, this.ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // With no end point after the packet, res fails without any
                                // measurement.
                                res.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                res.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        // res is added once, after whichever of the three timing paths ran.
                        qITest.AddTest(res, true);
                    }
                    else
                    {
                        tR.UpdateTestResult(TestResult.Error);
                        tR.UpdateTestDesc("Tester failed to send Specific request packet,Verify the setup and rerun", -1);
                        qITest.AddTest(tR, true);
                    }
                }
                else
                {
                    // Hands the whole snapshot, plus the SRQ record's message length from
                    // EnumHelper, to ValidateIllegalPacketsTermination_ID to fill tR; no res is
                    // added on this path.
                    this.ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(tR, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.TYPE_20_SRQ_DATA_RECORD));
                    qITest.AddTest(tR, true);
                }
            }
            catch (Exception e)
            {
                // Logs the exception with the test id and swallows it; sub-results added before
                // the throw stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + e);
            }
            return flag;
        }

        /// <summary>
        /// Builds the wait condition for ExecuteTestcase: one element for the SRQ data record, with
        /// operator texts for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst = new List<StatusMessageElement>();
            StatusMessageElement _2_McProtectionT3_ = new StatusMessageElement(MsgType.TYPE_20_SRQ_DATA_RECORD, false, 1, MsgDecodedEnum.SIGNAL_STRENGTH_IN_WPT_SSP, null);
            _2_McProtectionT3_.strReceivedExpData = "Tester sent SRQ/gp data packet.";
            _2_McProtectionT3_.strNotreceivedExpData = "Tester yet to send SRQ/gp data packet, please adjust the coil!";
            lst.Add(_2_McProtectionT3_);
            return new StatusMessage(lst, 1);
        }

        /// <summary>
        /// Must be set before ExecuteTestcase or ValidateTest, because both dereference TestId and
        /// TestResultObject.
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
