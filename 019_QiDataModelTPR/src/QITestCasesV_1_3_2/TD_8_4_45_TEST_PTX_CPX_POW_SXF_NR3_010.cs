/*
 * Runs a repeated end-of-power test on the tester and grades whether the unit limits itself to at
 * most three such sequences and waits long enough before pinging again. ExecuteTestcase starts the
 * service and, when the case is selected, starts the test, cycles power off and then on, waits
 * with a much longer limit than the single-EPT test, and stores the capture as a
 * QIvalidationhelper. ValidateTest grades the first stored helper: it finds a power transfer phase
 * with an End_Power_Transfer message and the calibration phase before it, takes that phase's
 * Signal_Strength packet as a start point, and then picks one of two paths depending on how long
 * the capture ran after that packet. testCase must be set before either call.
 */
using AppFrameWork;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase, so a runner calls ExecuteTestcase to capture and then ValidateTest to
    /// grade; the two calls share state only through qIvalidationhelpers.
    /// </summary>
    class TD_8_4_45_TEST_PTX_CPX_POW_SXF_NR3_010 : iTestCase
    {
        #region Properties
        /// <summary>
        /// The constructor never sets this, so the caller must assign it before ExecuteTestcase or
        /// ValidateTest, since both read testCase.TestId or TestResultObject.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one helper per selected run, but ValidateTest only ever reads
        /// the first entry.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TD_8_4_45_TEST_PTX_CPX_POW_SXF_NR3_010()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #region Methods
        /// <summary>
        /// Always returns false; the captured messages, not the return value, carry the outcome to
        /// ValidateTest.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Unlike the single-EPT test, no ping-frequency bytes are passed here, so the test
                // start receives null for that argument.
                ObjComm.StartTestCase_V_1_3(45, CoilType.CoilA, SectionID.SignalStrengthTests, false, true, null, false, -1, true, 0);
                // Power is cycled off and then on in this order, so the messages being collected
                // come from a fresh start of the unit.
                ObjComm.Pol_UserInteractions(TestAction.PowerOff);
                ObjComm.Pol_UserInteractions(TestAction.PowerOn);
                // The second argument is 700 here against 60 in the single-EPT test, giving the
                // wait room to span several EPT sequences.
                ObjComm.waitforvalidMsgs(10, 700, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the updated messages into a new helper, which becomes the input that
                // ValidateTest grades.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return status;
        }
        /// <summary>
        /// With no captured helper, the whole case is marked UT with a re-run hint instead of being
        /// graded.
        /// </summary>
        public bool ValidateTest()
        {
            bool status = false;

            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the parent's current TestResult after the sub-results have been added
                // by the call above.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.UT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return status;
        }
        /// <summary>
        /// Always returns false; verdicts are written into qITest, and any exception is logged and
        /// ends grading with whatever sub-results were already added.
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                QiDataResultsModel.QITestResult Verify_EPT = new QiDataResultsModel.QITestResult("TD_8_4_45 : Verify EPT packets in capture", 1);
                QiDataResultsModel.QITestResult Verify_AAssertion = new QiDataResultsModel.QITestResult("TD_8_4_45 : Verify EPT packet", 2);
                QiDataResultsModel.QITestResult Verify_Tnextping = new QiDataResultsModel.QITestResult("TD_8_4_45 : Measure T_nextping", 3);
                // In the TPR app modes the three checks are relabelled as TD_8_4_46; their order
                // numbers stay 1 to 3.
                if (QIHelper.QIAppmode == QIAppMode.TPR || QIHelper.QIAppmode == QIAppMode.TPR_MPP)
                {
                    Verify_EPT = new QiDataResultsModel.QITestResult("TD_8_4_46 : Verify EPT packets in capture", 1);
                    Verify_AAssertion = new QiDataResultsModel.QITestResult("TD_8_4_46 : Verify EPT packet", 2);
                    Verify_Tnextping = new QiDataResultsModel.QITestResult("TD_8_4_46 : Measure T_nextping", 3);
                }

                double time = 0;
                QIMsg SsPkt = null;
                QIPhaseControl phaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 1, MsgType.End_Power_Transfer);
                if (phaseControl != null)
                {
                    // Looks back from the found power transfer phase to an earlier calibration
                    // phase; without one, a UT EPT result is reported.
                    QIPhaseControl prevphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, phaseControl.index);
                    if (prevphase != null)
                    {
                        //"---> Verify digital ping response"
                        SsPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(prevphase, MsgType.Signal_Strength,1);
                        // Matches the assertion by its description text equal to the enum name,
                        // whereas the single-EPT test matches on the testStatus field.
                        var allassertionsMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.MsgDesc == TestStatus.TerminationAssertion.ToString());
                        double timestamp = -1;
                        if (allassertionsMsg == null)
                            timestamp = (double)(FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp * 1e-8);
                        else
                            timestamp = allassertionsMsg.dStartTime;
                        // timestamp stays -1 only if neither source set it, so this guard also
                        // rejects a zero or negative assertion time.
                        if (SsPkt != null && timestamp > 0)
                        {
                            var diff = timestamp - SsPkt.dStartTime;
                            // Example: an end time of 700.0 and a signal-strength start of 50.0
                            // give 650.0, which is at least 600, so the capture is long enough to
                            // grade the EPT sequences; anything shorter goes to the EPT-count path
                            // further below.
                            if (diff >= 600)
                            {
                                // Collects every power transfer phase that contains an
                                // End_Power_Transfer message, in stored order.
                                var nxtEPT = qIvalidationhelper.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase && x.qIMsgs.Find(x1 => x1.msgType == MsgType.End_Power_Transfer) != null);




                                // With three or more such phases the third is selected and no
                                // result is set; with one or two, Verify_EPT is marked PASS with
                                // the count and the last phase is selected.
                                if (nxtEPT.Count > 2)
                                    phaseControl = nxtEPT[2];
                                else if (nxtEPT.Count > 0)
                                {
                                    Verify_EPT.UpdateTestResult(TestResult.PASS);
                                    Verify_EPT.UpdateTestDesc(string.Format("TPR sent {0} EPT/nr data sequence from the start of SIG data packet", nxtEPT.Count));
                                    phaseControl = nxtEPT.Last();
                                }
                                List<MsgType> MsgSequence = new List<MsgType> { MsgType.End_Power_Transfer, MsgType.TPSDetect };
                                // Each returned entry is a list holding one End_Power_Transfer
                                // followed by a TPSDetect, so the entry count is the number of
                                // EPT-then-detect sequences found.
                                var eptnrmessage = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, MsgSequence);
                                if (eptnrmessage.Count > 0)
                                {
                                    // The final sequence's EPT is graded, and its stop time
                                    // anchors the T_nextping measurement.
                                    var finalEpt = eptnrmessage.Last().Find(x => x.msgType == MsgType.End_Power_Transfer);
                                    var phase = qIvalidationhelper.QIPhaseControl.Find(x => x.qIMsgs.Contains(finalEpt));
                                    {
                                        if (finalEpt != null)
                                        {
                                            QIMsgElement _EPTReason = ObjComm.objhelper.GetQIdecodedElement(finalEpt.iMsgElements, MsgDecodedEnum.EPT_Reason);
                                            // Only reason code 0x08 passes; any other code gives
                                            // UT rather than FAIL.
                                            if (_EPTReason.ParamValue == 0x08)
                                            {
                                                Verify_AAssertion.UpdateTestResult(TestResult.PASS);
                                                Verify_AAssertion.UpdateTestDesc("Tester sent EPT/nr data sequence at " + StaticHelpers.FormatTime(finalEpt.dStartTime, Units.MilliSeconds));
                                            }
                                            else
                                            {
                                                Verify_AAssertion.UpdateTestResult(TestResult.UT);
                                                Verify_AAssertion.UpdateTestDesc("Tester unable to send EPT/nr data sequence");

                                            }
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_AAssertion, finalEpt.GlobalPktIndex, finalEpt.dStartTime, finalEpt.dStartTime);
                                            qITest.AddTest(Verify_AAssertion, true);
                                        }

                                        // Example: four sequences give FAIL, while one to three
                                        // give PASS; this overwrites any PASS set while counting
                                        // phases above.
                                        if (eptnrmessage.Count > 3)
                                        {
                                            Verify_EPT.UpdateTestDesc("Tester sent fourth EPT/nr sequence");
                                            Verify_EPT.UpdateTestResult(TestResult.FAIL);
                                        }
                                        else
                                        {
                                            Verify_EPT.UpdateTestDesc("Tester didnot send EPT/nr sequence more than thrice");
                                            Verify_EPT.UpdateTestResult(TestResult.PASS);
                                            //Verify T_nextping is as expected

                                            if (eptnrmessage.Count > 0 && finalEpt != null)
                                            {
                                                var qIMsg = ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, finalEpt.dStopTime);
                                                if (qIMsg != null)
                                                {
                                                    // Only with exactly three sequences is the gap
                                                    // measured; with one or two sequences the unit has
                                                    // not yet sent more than three, so T_nextping passes
                                                    // without a measurement.
                                                    if (eptnrmessage.Count == 3)
                                                    {
                                                        // Example: a next ping starting at 700.5 after a
                                                        // final EPT stopping at 50.0 gives 650.5, which is
                                                        // at least 600, so PASS.
                                                        time = qIMsg.dStartTime - finalEpt.dStopTime;
                                                        if (time >= 600)
                                                            Verify_Tnextping.UpdateTestResult(TestResult.PASS);
                                                        else
                                                            Verify_Tnextping.UpdateTestResult(TestResult.FAIL);
                                                        Verify_Tnextping.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(time, Units.MilliSeconds));
                                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_Tnextping, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStartTime);
                                                    }
                                                    else
                                                    {
                                                        Verify_Tnextping.UpdateTestResult(TestResult.PASS);
                                                        Verify_Tnextping.UpdateTestDesc("Tester didnot send EPT/nr sequence more than thrice");
                                                    }
                                                }
                                                else
                                                {
                                                    // Finding no valid next ping after the final EPT
                                                    // counts as PASS.
                                                    Verify_Tnextping.UpdateTestResult(TestResult.PASS);
                                                    Verify_Tnextping.UpdateTestDesc("Power Transmitter does not initiate a Digital Ping after receiving an EPT/nr data sequence");
                                                }
                                                qITest.AddTest(Verify_Tnextping, true);
                                            }
                                        }


                                        // Links Verify_EPT to the final EPT whenever one exists,
                                        // after its verdict has been decided above.
                                        if (eptnrmessage.Count > 0 & finalEpt != null)
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_EPT, finalEpt.GlobalPktIndex, finalEpt.dStartTime, finalEpt.dStartTime);

                                        qITest.AddTest(Verify_EPT, true);
                                    }
                                }
                                else
                                {
                                    // With no EPT-then-TPSDetect sequence found, only T_nextping
                                    // gets a verdict here and Verify_EPT is not added.
                                    if(eptnrmessage.Count > 4)
                                    {
                                        Verify_Tnextping.UpdateTestResult(TestResult.FAIL);
                                        Verify_Tnextping.UpdateTestDesc("Tester Sent more then 4 EPT/nr sequences");  
                                    }
                                    else
                                    {
                                        Verify_Tnextping.UpdateTestResult(TestResult.UT);
                                        Verify_Tnextping.UpdateTestDesc("Tester unable to send EPT/nr Messages");
                                    }
                                    qITest.AddTest(Verify_Tnextping, true);
                                }
                            }
                            else
                            {
                                // For a capture shorter than 600, grading falls back to counting
                                // every End_Power_Transfer message.
                                var qIMsgsEPT = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer);
                                if (qIMsgsEPT.Count > 3)
                                {
                                    Verify_Tnextping.UpdateTestResult(TestResult.FAIL);
                                    Verify_Tnextping.UpdateTestDesc("Sample Sent 4 EPT Messages.");
                                }
                                //check for t_nextping is < 600,000 ms.
                                else if (qIMsgsEPT.Count == 3)
                                {
                                    // Example: with three EPTs, the third stopping at 120.0, any
                                    // 0x0FE1-type message starting after 120.0 gives FAIL; if
                                    // there is none, no verdict is set before the result is added.
                                    var msgsLastPing = qIvalidationhelper.qIMsgs.FindAll(x => (int)x.msgType == 0x0FE1 && x.dStartTime > qIMsgsEPT[2].dStopTime);
                                    if (msgsLastPing.Count > 0)
                                    {
                                        Verify_Tnextping.UpdateTestResult(TestResult.FAIL);
                                        Verify_Tnextping.UpdateTestDesc("Sample initiated t_nextping <600,000 ms.");
                                    }
                                }
                                //Tester unable to capture 600Sec
                                else
                                {
                                    // Fewer than three EPTs in a short capture is reported as UT,
                                    // since the run did not last long enough.
                                    Verify_Tnextping.UpdateTestResult(TestResult.UT);
                                    Verify_Tnextping.UpdateTestDesc("Tester failed to capture 600Sec.");
                                }
                                qITest.AddTest(Verify_Tnextping, true);
                            }
                        }
                        else
                        {
                            // Same EPT-count grading as above, used when no signal-strength packet
                            // was found or no valid end time was available.
                            var qIMsgsEPT = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer);
                            if (qIMsgsEPT.Count > 3)
                            {
                                Verify_Tnextping.UpdateTestResult(TestResult.FAIL);
                                Verify_Tnextping.UpdateTestDesc("Sample Sent 4 EPT Messages.");
                            }
                            //check for t_nextping is < 600,000 ms.
                            else if (qIMsgsEPT.Count == 3)
                            {
                                var msgsLastPing = qIvalidationhelper.qIMsgs.FindAll(x => (int)x.msgType == 0x0FE1 && x.dStartTime > qIMsgsEPT[2].dStopTime);
                                if (msgsLastPing.Count > 0)
                                {
                                    Verify_Tnextping.UpdateTestResult(TestResult.FAIL);
                                    Verify_Tnextping.UpdateTestDesc("Sample initiated t_nextping <600,000 ms.");
                                }
                            }
                            //Tester unable to capture 600Sec
                            else
                            {
                                Verify_Tnextping.UpdateTestResult(TestResult.UT);
                                Verify_Tnextping.UpdateTestDesc("Tester failed to capture 600Sec.");
                            }
                            qITest.AddTest(Verify_Tnextping, true);
                        }
                    }
                    else
                    {
                        Verify_EPT.UpdateTestDesc("BSUT unable to enter into power transfer phase with EPT/nr packet ,Verify the setup and re run.");
                        Verify_EPT.UpdateTestResult(TestResult.UT);
                        qITest.AddTest(Verify_EPT, true);
                    }
                }
                else
                {
                    Verify_EPT.UpdateTestDesc("BSUT unable to enter into power transfer phase with EPT/nr packet ,Verify the setup and re run.");
                    Verify_EPT.UpdateTestResult(TestResult.UT);
                    qITest.AddTest(Verify_EPT, true);
                }
            }
            catch (Exception e)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, testCase.TestId + " --> ValidateTest()" + e); }
            return status;
        }
        /// <summary>
        /// Describes the single message the wait loop expects, namely one End_Power_Transfer,
        /// together with the texts shown while it is received or still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatus = new List<StatusMessageElement>();
            StatusMessageElement qiMsg = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.NONE);
            qiMsg.strReceivedExpData = "Tester sent EPT/nr data packet.";
            qiMsg.strNotreceivedExpData = "Tester yet to send EPT/nr data packet, please adjust the coil!";
            lstStatus.Add(qiMsg);
            return new StatusMessage(lstStatus, 1);
        }
        #endregion
    }
}
