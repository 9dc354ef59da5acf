/*
 * Drives one primary-coil power-transfer test and then grades the captured traffic.
 * ExecuteTestcase starts the service and, only when the test is selected, starts the case for
 * QISpecVersion.eQi_130, asks the user to capture and place, waits for an End_Power_Transfer
 * packet as described by AddStatusMsgs, and stores the captured messages, phases and firmware
 * assertions in qIvalidationhelpers. ValidateTest hands the first stored entry to ValidateSubTest.
 * ValidateSubTest finds the power transfer and extended SIG phases, counts End_Power_Transfer
 * sequences, and times the gap to the next ping. ExecuteTestcase has to run first, or validation
 * reports NOT_EXECUTED.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Overrides the TCExecutionAbstract hooks; testCase, ObjComm, qIvalidationhelpers and FWAppObj
    /// are inherited members shared by capture and validation.
    /// </summary>
    class TEST_PTX_CPX_POW_SXF_NR3_010 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool processResult = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected test still opens and closes the service once.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Sets up the primary coil for the Power_Transfer_Phase section under
                // QISpecVersion.eQi_130; the numeric and flag arguments are passed through as they
                // stand.
                ObjComm.StartTestCase_V_1_3(45, CoilType.PRI_COIL, SectionID.Power_Transfer_Phase, false, true,
                   null, false, -1, true, 0, false, false, -1, QISpecVersion.eQi_130);

                // CAPTURE is requested before PLACE, so recording is already running when the user
                // places the device on the coil.
                ObjComm.Pol_UserInteractions(TestAction.CAPTURE, CoilType.PRI_COIL, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PLACE, CoilType.PRI_COIL, true, true, false);
                // Blocks on the expectation built by AddStatusMsgs, whose two texts report whether
                // the End_Power_Transfer packet has arrived yet.
                ObjComm.waitforvalidMsgs(10, 700, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest reads only index 0, so one helper entry per run is what validation
                // works on.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PRI_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return processResult;
        }

        public override bool ValidateTest()
        {
            bool testExecutionResult = false;
            // to verify EPT
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest writes its sub-results into TestResultObject through AddTest;
                // its returned flag becomes this method's return value.
                testExecutionResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Pushes the object's current TestResult back through UpdateTestResult after the
                // sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                //could not capture the packets Verify the setup...
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                // An unselected test also ends up here, because ExecuteTestcase adds nothing to
                // qIvalidationhelpers in that case.
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return testExecutionResult;
        }

        /// <summary>
        /// Grades three numbered sub-results: the EPT sequence count, the decoded EPT packet, and
        /// T_nextping. Each one is added to qITest only on the branches that reach it. Results
        /// travel through qITest, not through the returned flag, which this method never sets.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
                 bool testExecutionResult = false;

                // Any exception is logged and swallowed. Sub-results added before the throw stay
                // in qITest, and the later ones are simply missing.
                try
                {
                    // The trailing 1, 2 and 3 tell the three sub-results apart, and the test id
                    // prefix ties them to this case.
                    QITestResult t_First_EPT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT packets in capture", 1);
                    QITestResult t_EPT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT packet", 2);
                    QITestResult t_T_Nextping = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_nextping", 3);
                    // Stays 0 except in the branch that finds exactly three sequences and a
                    // following ping. Every measurement below records it times 1000 with the milli
                    // prefix.
                    double t_nextPing = 0;


                    // Finding EPT/nr phase if /nr is sent. In that phase if any EPT/nr sequence is sent between second SIG and second powertransfer phase T_nextPing should not be less then 600 sec.
                    QIPhaseControl Sig = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, -1, 1, MsgType.END_POWER_TX);
                    // Will hold the first Signal_Strength packet of the extended SIG phase before
                    // Sig; its start time opens the timed interval.
                    QIMsg expectedStartMsg = null;

                    // Without a power transfer phase ending in END_POWER_TX, t_First_EPT is set to
                    // NOT_EXECUTED in the outer else.
                    if (Sig != null)
                    {
                    // Searches backwards from Sig.index for an EXTENDED_SIG phase. If there is
                    // none, there is no start point, and the inner else marks the case
                    // NOT_EXECUTED.
                    QIPhaseControl Second_Ext_Sig = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.EXTENDED_SIG, Sig.index);
                    if (Second_Ext_Sig != null)
                    {
                        expectedStartMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(Second_Ext_Sig, MsgType.Signal_Strength, 1);
                        // Matching is a string compare of MsgDesc with the enum name, so the
                        // assertion text must equal TestStatus.PWR_TRANSFER_DETECTED.ToString()
                        // exactly.
                        AssersionMsg pptPreamble = qIvalidationhelper.FWassersionMsgs.Find(x => x.MsgDesc == TestStatus.PWR_TRANSFER_DETECTED.ToString());
                        // -1 marks "not found" so that the pptTimeStamp > 0 check below rejects
                        // it; that check also rejects a zero timestamp.
                        double pptTimeStamp = -1;
                        // With no assertion, the last entry of RTDataStore_Rect, scaled by 10^-8,
                        // is used instead. Last() throws on an empty store, and the catch then
                        // ends validation.
                        if (pptPreamble == null)
                            pptTimeStamp = FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp * Math.Pow(10, -8);
                        else
                            pptTimeStamp = pptPreamble.dStartTime;
                        // Missing either end of the interval sends grading to the count-only
                        // fallback in the last else, which never looks at timing.
                        if (expectedStartMsg != null && pptTimeStamp > 0)
                        {
                            // Example: a SIG packet at 12.0 and detection at 640.5 give timef
                            // 628.5, which takes the sequence branch. Detection at 300.0 gives
                            // 288.0, which takes the raw-count branch.
                            double timef = pptTimeStamp - expectedStartMsg.dStartTime;
                            if (timef >= 600)
                            {
                                // Keeps only power transfer phases that contain at least one
                                // End_Power_Transfer message.
                                List<QIPhaseControl> PT_Phases = qIvalidationhelper.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.End_Power_Transfer) != null);  //PT Phase having EPT message

                                // With one or two such phases, t_First_EPT is set to FAIL with the
                                // phase count in its text. The sequence count checks further down
                                // may later overwrite that result and text.
                                if (PT_Phases.Count > 2)
                                    Sig = PT_Phases[2]; //Finding EPT phase
                                else if (PT_Phases.Count > 0)
                                {
                                    t_First_EPT.UpdateTestResult(TestResult.FAIL);
                                    t_First_EPT.UpdateTestDesc(string.Format("TPR sent {0} EPT/nr data sequence from the start of SIG data packet", PT_Phases.Count), -1);
                                    Sig = PT_Phases.Last();
                                }
                                List<MsgType> msgTypes = new List<MsgType> { MsgType.End_Power_Transfer, MsgType.SIG_QUALITY };
                                // Each inner list is one EPT/nr sequence matched on
                                // End_Power_Transfer and SIG_QUALITY. The number of lists drives
                                // every grade below.
                                List<List<QIMsg>> listOfEpt_Sequence = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, msgTypes, -1);
                                if (listOfEpt_Sequence.Count > 0)
                                {
                                    // Find returns null if the last sequence holds no
                                    // End_Power_Transfer message; the null check below guards
                                    // every use of finalEpt in this block.
                                    QIMsg finalEpt = listOfEpt_Sequence.Last().Find(x => x.msgType == MsgType.End_Power_Transfer);
                                    QIPhaseControl EPT_PH = qIvalidationhelper.QIPhaseControl.Find(x => x.qIMsgs.Contains(finalEpt));
                                    if (finalEpt != null)
                                    {
                                        // Decodes the END_POWER_TRANS field. A null result makes
                                        // the ParamValue access throw, and the catch handles it.
                                        QIMsgElement ept_value = ObjComm.objhelper.GetQIdecodedElement(finalEpt.iMsgElements, MsgDecodedEnum.END_POWER_TRANS);
                                        // A decoded value of 8 records t_EPT as FAIL with the
                                        // packet time; any other value records it as NOT_EXECUTED.
                                        if (ept_value.ParamValue == 8)
                                        {
                                            t_EPT.UpdateTestResult(TestResult.FAIL);
                                            t_EPT.UpdateTestDesc("Tester sent EPT/nr data sequence at " + StaticHelpers.FormatTime(finalEpt.dStartTime), -1);
                                        }
                                        else
                                        {
                                            t_EPT.UpdateTestResult(TestResult.NOT_EXECUTED);
                                            t_EPT.UpdateTestDesc("Tester unable to send EPT/nr data sequence", -1);
                                        }

                                        // Start and end are both the EPT start time, so the result
                                        // points at a single instant and packet index.
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(t_EPT, finalEpt.GlobalPktIndex, finalEpt.dStartTime, finalEpt.dStartTime);
                                        qITest.AddTest(t_EPT, true);
                                    }

                                    // Example: four or more sequences give PASS; exactly three
                                    // give FAIL plus a T_nextping check; one or two leave
                                    // t_First_EPT as earlier set and mark T_nextping NOT_EXECUTED.
                                    if (listOfEpt_Sequence.Count > 3) //Final EPT has 4th EPT/nr data sequence
                                    {
                                        t_First_EPT.UpdateTestDesc("Tester sent fourth EPT/nr sequence", -1);
                                        t_First_EPT.UpdateTestResult(TestResult.PASS);
                                    }


                                    else
                                    {
                                        if (listOfEpt_Sequence.Count == 3)
                                        {
                                            t_First_EPT.UpdateTestDesc("Tester didnot send EPT/nr sequence more than thrice", -1);
                                            t_First_EPT.UpdateTestResult(TestResult.FAIL);                              
                                            //Final EPT sequence has 3rd EPT but no 4th EPT/nr sequence. Verify whether DP is sent after that 3rd EPT/nr sequence with T_nextPing
                                            if (listOfEpt_Sequence.Count > 0 && finalEpt != null)
                                            {
                                                // Looks for the next ping on CHA1 that begins after
                                                // the final EPT stops.
                                                QIMsg nextDPafterFinalEpt = ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, finalEpt.dStopTime, MeasurementChannels.CHA1);
                                                if (nextDPafterFinalEpt != null)
                                                {
                                                    if (listOfEpt_Sequence.Count == 3)
                                                    {
                                                        // Example: an EPT stopping at 100.0 and a ping
                                                        // starting at 705.0 give 605.0, which is at least
                                                        // 600 and so FAIL. A ping at 650.0 gives 550.0 and
                                                        // PASS.
                                                        t_nextPing = nextDPafterFinalEpt.dStartTime - finalEpt.dStopTime;
                                                        if (t_nextPing >= 600)
                                                            t_T_Nextping.UpdateTestResult(TestResult.FAIL);
                                                        else
                                                            t_T_Nextping.UpdateTestResult(TestResult.PASS);

                                                        t_T_Nextping.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(t_nextPing), -1);
                                                        // The timing window runs from the EPT stop to the
                                                        // ping start, and is indexed by the ping packet.
                                                        ModuleHelperTPR.Map_TestResult_Index_Timing(t_T_Nextping, nextDPafterFinalEpt.GlobalPktIndex, finalEpt.dStopTime, nextDPafterFinalEpt.dStartTime);
                                                        // Add Measurement object
                                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TPING, qIvalidationhelper.qIMsgs.First().dStopTime.ToString(), t_nextPing * 1000, Measurement_Unit.DURATION, Measurement_Unit_Prefix.m));
                                                    }
                                                    else
                                                    {
                                                        t_T_Nextping.UpdateTestResult(TestResult.FAIL);
                                                        t_T_Nextping.UpdateTestDesc("Tester didnot send EPT/nr sequence more than thrice", -1);
                                                    }
                                                }
                                                else
                                                {
                                                    // No ping was found after the third sequence, so
                                                    // T_nextping fails outright.
                                                    t_T_Nextping.UpdateTestResult(TestResult.FAIL);
                                                    t_T_Nextping.UpdateTestDesc("Power Transmitter does not initiate a Digital Ping after receiving an EPT/nr data sequence", -1);
                                                }
                                                // Added only when there are exactly three sequences
                                                // and a final EPT was found.
                                                qITest.AddTest(t_T_Nextping, true);
                                            }

                                        }
                                        else
                                        {
                                            // Fewer than three sequences means the T_nextping
                                            // check cannot be judged.
                                            t_T_Nextping.UpdateTestResult(TestResult.NOT_EXECUTED);
                                            t_T_Nextping.UpdateTestDesc("Tester unable to send 3 EPT/nr Messages", -1);
                                            qITest.AddTest(t_T_Nextping, true);
                                        }
                                    }

                                    // Timing is attached only when a final EPT exists, but
                                    // t_First_EPT is added in every case of this branch.
                                    if (listOfEpt_Sequence.Count > 0 & finalEpt != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(t_First_EPT, finalEpt.GlobalPktIndex, finalEpt.dStartTime, finalEpt.dStartTime);
                                    qITest.AddTest(t_First_EPT, true);
                                }
                                else
                                {
                                    if (listOfEpt_Sequence.Count > 4)
                                    {
                                        t_T_Nextping.UpdateTestResult(TestResult.PASS);
                                        t_T_Nextping.UpdateTestDesc("Tester Sent more then 4 EPT/nr sequences", -1);
                                    }
                                    else
                                    {
                                        // No sequences were found, so T_nextping is NOT_EXECUTED.
                                        t_T_Nextping.UpdateTestResult(TestResult.NOT_EXECUTED);
                                        t_T_Nextping.UpdateTestDesc("Tester unable to send EPT/nr Messages", -1);
                                    }

                                    qITest.AddTest(t_T_Nextping, true);
                                }
                            }
                            else
                            {
                                // Used when detection came less than 600 after the SIG packet: it
                                // counts single End_Power_Transfer messages instead of sequences.
                                List<QIMsg> qIMsgsEPT = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer);
                                if (qIMsgsEPT.Count > 3)
                                {
                                    t_T_Nextping.UpdateTestResult(TestResult.PASS);
                                    t_T_Nextping.UpdateTestDesc("Sample Sent 4 EPT Messages.", -1);
                                }
                                else if (qIMsgsEPT.Count == 3)
                                {
                                    // Any DP that starts after the third EPT stops counts as the
                                    // sample pinging again, and gives PASS.
                                    List<QIMsg> qIDPMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.DP && x.dStartTime > qIMsgsEPT[2].dStopTime);
                                    if (qIDPMsgs.Count > 0)
                                    {
                                        t_T_Nextping.UpdateTestResult(TestResult.PASS);
                                        t_T_Nextping.UpdateTestDesc("Sample initiated t_nextping <600,000 ms.", -1);
                                    }
                                    else
                                    {
                                        // Three EPTs with no DP after them are graded
                                        // NOT_EXECUTED, not FAIL.
                                        t_T_Nextping.UpdateTestResult(TestResult.NOT_EXECUTED);
                                        t_T_Nextping.UpdateTestDesc("Tester failed to capture 600Sec.", -1);
                                    }
                                    // Add Measurement object for T_NEXTPING
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TPING, qIDPMsgs?.FirstOrDefault()?.dStopTime.ToString(), t_nextPing * 1000, Measurement_Unit.DURATION, Measurement_Unit_Prefix.m));
                                }
                                else
                                {
                                    // Fewer than three End_Power_Transfer messages were captured.
                                    t_T_Nextping.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    t_T_Nextping.UpdateTestDesc("Tester failed to capture 600Sec.", -1);
                                }

                                qITest.AddTest(t_T_Nextping, true);
                            }
                        }
                        else
                        {
                            // Same raw-count grading as above, used when the SIG packet or the
                            // detection time is missing.
                            List<QIMsg> qIMsgsEPT = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer);
                            if (qIMsgsEPT.Count > 3)
                            {
                                t_T_Nextping.UpdateTestResult(TestResult.PASS);
                                t_T_Nextping.UpdateTestDesc("Sample Sent 4 EPT Messages.", -1);
                            }
                            else if (qIMsgsEPT.Count == 3)
                            {
                                List<QIMsg> qIDPMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.DP && x.dStartTime > qIMsgsEPT[2].dStopTime);
                                if (qIDPMsgs.Count > 0)
                                {
                                    t_T_Nextping.UpdateTestResult(TestResult.PASS);
                                    t_T_Nextping.UpdateTestDesc("Sample initiated t_nextping <600,000 ms.", -1);
                                }
                                // Add Measurement object for T_NEXTPING
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TPING, qIDPMsgs?.FirstOrDefault()?.dStopTime.ToString(), t_nextPing * 1000, Measurement_Unit.DURATION, Measurement_Unit_Prefix.m));
                            }
                            else
                            {
                                t_T_Nextping.UpdateTestResult(TestResult.NOT_EXECUTED);
                                t_T_Nextping.UpdateTestDesc("Tester failed to capture 600Sec.", -1);
                            }
                            qITest.AddTest(t_T_Nextping, true);
                        }
                    }
                        else
                        {
                            // A power transfer phase with EPT exists, but no extended SIG phase
                            // comes before it.
                            t_First_EPT.UpdateTestDesc("BSUT unable to enter into power transfer phase with EPT/nr packet ,Verify the setup and re run.", -1);
                            t_First_EPT.UpdateTestResult(TestResult.NOT_EXECUTED);
                            qITest.AddTest(t_First_EPT, true);
                        }
                    }
                    else
                    {
                        t_First_EPT.UpdateTestDesc("BSUT unable to enter into power transfer phase with EPT/nr packet ,Verify the setup and re run.", -1);
                        t_First_EPT.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qITest.AddTest(t_First_EPT, true);
                    }
                }
                catch (Exception ex)
                {
                    // Logs the test id with the full exception text. Sub-results already added to
                    // qITest are kept.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
                }

                return testExecutionResult;
        }

        /// <summary>
        /// Builds the single expectation that waitforvalidMsgs waits on: one End_Power_Transfer
        /// packet decoded through END_POWER_TRANS.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgElements = new List<StatusMessageElement>();
            StatusMessageElement ept = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.END_POWER_TRANS);
            // The received and not-received texts are the status strings reported while the
            // capture waits for this packet.
            ept.strReceivedExpData = "Tester sent EPT/nr data packet.";
            ept.strNotreceivedExpData = "Tester yet to send EPT/nr data packet, please adjust the coil!";
            msgElements.Add(ept);
            return new StatusMessage(msgElements, 1);
        }
    }
}
