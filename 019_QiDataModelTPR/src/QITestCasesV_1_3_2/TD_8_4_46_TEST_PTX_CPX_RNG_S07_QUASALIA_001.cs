/*
 * Runs a compliance test in which the tester sends repeated sequences of NegoPing,
 * Specific_Request and Control_Error packets during power transfer, then grades them.
 * ExecuteTestcase returns at once when the test is not selected. Otherwise it starts the session
 * on Coil_6, waits for the AddStatusMsgs checklist and stores the captured messages as one
 * QIvalidationhelper. ValidateTest groups those messages with GetAttachToShutdownGroups and grades
 * sequences, Specific_Request fields, an ACK response and five FW_VERIFY_OP_MODE readings.
 * ExecuteTestCase arms a scope trigger and reruns the session without storing messages, and
 * ValidateTestcaseResponse grades a scope capture file.
 */
using System;

using System.IO;
using System.Collections.Generic;
using LordeLix;
using QiDataResultsModel;
using AppFrameWork;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_46_TEST_PTX_CPX_RNG_S07_QUASALIA_001 : iTestCase
    {
        /// <summary>
        /// Starts null and is only assigned through this setter, so it must be set before
        /// ExecuteTestcase or ValidateTest, because both read TestId and TestResultObject from it.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;

        /// <summary>
        /// ExecuteTestcase adds one helper per completed run, and ValidateTest only reads the entry
        /// at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        private Dictionary<int, string> Waveformlocation = null;
        private string outloaction = "";
        private int icount = 0;

        public TD_8_4_46_TEST_PTX_CPX_RNG_S07_QUASALIA_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            Waveformlocation = new Dictionary<int, string>();
            outloaction = "";
        }

        public bool ExecuteTestcase()
        {
            bool success = false;

            // Here the selection check comes before Start_Service, so the skip path has no service
            // to stop.
            if (testCase.TestResultObject.m_IsSelected == false)
            {
                return success;
            }

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            CoilType reqcoil = CoilType.Coil_6;
            ObjComm.StartTestCase_V_1_3(46, reqcoil, SectionID.EMI_Test, true, true);

            ObjComm.Pol_UserInteractions(TestAction.Comm_Check, CoilType.Coil_1, true, true);
            ObjComm.Pol_UserInteractions(TestAction.Last_Minute_Instructions, reqcoil, true, false);

            // The second wait argument is QITimingParameters._5_MinutesDelay rather than a
            // literal; otherwise the call matches the wait at the end of ExecuteTestCase below.
            ObjComm.waitforvalidMsgs( 10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount,AddStatusMsgs());
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Qi_V1_3_Extensions, reqcoil));

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return success;
        }

        /// <summary>
        /// Arms a single scope capture triggered on the given packet type, request and packet
        /// count, then repeats the session start and wait of ExecuteTestcase. It stores no
        /// QIvalidationhelper, so it adds nothing for ValidateTest to read.
        /// </summary>
        public void ExecuteTestCase(ScopeControl scope, MsgType msgType, SpecificRequest specificRequest,int ipacketcount)
        {
            // Either global flag ends the run before the scope or the tester is touched.
            if (CommonHelper.ForceStoptestCase)
                return;

            if (CommonHelper.IsSkip_testCase)
            {
                return;
            }
            // The current length of FWAserMsgList is stored in iFWmsupdateCount, and that same
            // value is passed to the wait at the end of this method.
            ObjComm.iFWmsupdateCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            // The scope is armed for a single capture before the trigger is configured and before
            // the session starts.
            scope.RunSingle();

            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, msgType, false, GeneralRequest.SRQ_FSK, specificRequest, ipacketcount, 0x09);

            CoilType reqcoil = CoilType.Coil_6;
            ObjComm.StartTestCase_V_1_3(46, reqcoil, SectionID.EMI_Test, true, true);

            ObjComm.Pol_UserInteractions(TestAction.Comm_Check, CoilType.Coil_1, true, true);
            // The 500 pause between the communication check and the final instructions exists only
            // in this overload.
            ObjComm.WaitFor(500);
            ObjComm.Pol_UserInteractions(TestAction.Last_Minute_Instructions, reqcoil, true, false);
            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
        }

        public bool ValidateTest()
        {
            bool success = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload writes its sub-results straight into TestResultObject.
                ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);                
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                // When no helper was stored, the test is marked Aborted with a fixed description.
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return success;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool success = false;
            try
            {
                QITestResult itest1 = new QITestResult("TD_8_4_46 : Verify Power Transfer Phase", 1);
                QITestResult itest2 = new QITestResult("TD_8_4_46 : Verify SRQ/fsk data packet", 2);
                QITestResult itest3 = new QITestResult("TD_8_4_46 : Verify Sequence of packets", 3);
                QITestResult itest4 = new QITestResult("TD_8_4_46 : Response of SRQ/fsk", 4);
                QITestResult itest5 = new QITestResult("TD_8_4_46 : Verify FSK modulation depth for first five response patterns", 5);

                if (QIHelper.QIAppmode == QIAppMode.MULTIMPP || QIHelper.QIAppmode == QIAppMode.MULTIMPP_Night)
                {
                    itest1 = new QITestResult("TD_8_4_47 : Verify Power Transfer Phase", 1);
                    itest2 = new QITestResult("TD_8_4_47 : Verify SRQ/fsk data packet", 2);
                    itest3 = new QITestResult("TD_8_4_47 : Verify Sequence of packets", 3);
                    itest4 = new QITestResult("TD_8_4_47 : Response of SRQ/fsk", 4);
                    itest5 = new QITestResult("TD_8_4_47 : Verify FSK modulation depth for first five response patterns", 5);
                }
                
                // itest4 starts as FAIL so that the check after the sequence loop can tell whether
                // any ACK was found. It becomes PASS only on an EHHO_1 response.
                itest4.TestResult = TestResult.FAIL;
                // Each inner list is one group of messages. The groups are searched in order for
                // one that holds more than two sequences.
                List<List<QIMsg>> lstQImsg = ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out List<QIMsg> lstQStop);

                if (lstQImsg.Count > 0)
                {
                    List<List<QIMsg>> Sequences_List = new List<List<QIMsg>>();
                    // Only these three message types are used to form sequences.
                    List<MsgType> l_Include = new List<MsgType>() { MsgType.NegoPing, MsgType.Specific_Request, MsgType.Control_Error  };

                    QIMsg qIMsg = null;
                    QIMsg SRQ_CE = null;

                    // Sequences_List is reset for each group. After the loop it holds the
                    // sequences of the first group with more than two of them. If no group
                    // qualifies, it holds those of the last group tried, or is empty if that group
                    // had none.
                    for (int s = 0; s < lstQImsg.Count; s++)
                    {
                        Sequences_List = new List<List<QIMsg>>();
                        List<List<QIMsg>> temp = ObjComm.objhelper.GetListOfQImsgSequencefromList(lstQImsg[s], l_Include, -1, true);
                        if (temp.Count > 0)
                        {
                            Sequences_List.AddRange(temp);
                            if (Sequences_List.Count > 2)
                            {
                                    // Power transfer counts as reached when the qualifying group
                                    // holds a Control_Error or End_Power_Transfer. When groups
                                    // exist but none qualifies, sub-result 1 is never added.
                                    qIMsg = lstQImsg[s].Find(x => x.msgType == MsgType.Control_Error || x.msgType == MsgType.End_Power_Transfer);
                                
                                    if (qIMsg != null)
                                        itest1.UpdateTestResult(TestResult.PASS);
                                    else
                                    {
                                        itest1.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                                        itest1.UpdateTestResult(TestResult.Aborted);
                                    }
                                qITest.AddTest(itest1, true);
                                break;
                            }
                        }
                    }                
                    // At least three sequences are needed. The last one is read below as the last
                    // inserted sequence.
                    if (Sequences_List.Count > 2)
                    {
                        // Index 1 is the second message of each sequence, which is read as the
                        // Specific_Request. This relies on every sequence having at least two
                        // messages.
                        for(int i=0;i<Sequences_List.Count;i++)
                        {
                                SRQ_CE = Sequences_List[i][1];

                            if (SRQ_CE != null)
                            {
                                var CE = ObjComm.objhelper.GetQIdecodedElement(SRQ_CE.iMsgElements, MsgDecodedEnum.CommandCode);
                                var RT = ObjComm.objhelper.GetQIdecodedElement(SRQ_CE.iMsgElements, MsgDecodedEnum.RT);
                                var Mod = ObjComm.objhelper.GetQIdecodedElement(SRQ_CE.iMsgElements, MsgDecodedEnum.MOd);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(itest2, SRQ_CE.GlobalPktIndex, SRQ_CE.dStartTime, SRQ_CE.dStartTime);

                                // The Specific_Request passes when CommandCode is 3, RT is 0 and
                                // MOd is 3, and a missing element counts as a mismatch. Example:
                                // CommandCode 3, RT 0 and MOd 2 make sub-result 2 Aborted for that
                                // sequence.
                                if (CE != null && CE.DecodedVal == 3 && RT != null && RT.DecodedVal == 0 && Mod != null && Mod.DecodedVal == 3)
                                {
                                    itest2.UpdateTestResult(TestResult.PASS);
                                    // The response is searched for in all captured messages, not
                                    // just the group. The first EHHO_1 response adds sub-result 4
                                    // as PASS and ends the loop, so later sequences are not
                                    // examined.
                                    var QImsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SRQ_CE, MsgDecodedEnum.Any);
                                    if (QImsg != null && QImsg.msgType == MsgType.EHHO_1)
                                    {
                                        itest4.TestResult = TestResult.PASS;
                                        itest4.UpdateTestDesc("Response generated for SRQ/fsk packet at " + StaticHelpers.FormatTime(QImsg.dStartTime, Units.MILLI) + " is ACK.");
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(itest4, QImsg.GlobalPktIndex, QImsg.dStartTime, QImsg.dStartTime);
                                        qITest.AddTest(itest4, true);
                                        break;
                                    }
                                }
                                else
                                {
                                    itest2.UpdateTestResult(TestResult.Aborted);
                                    itest2.UpdateTestDesc("Tester failed to set requred fields in SRQ/fsk..");
                                }
                            }
                        }
                        // Sub-result 2 is added once, after the loop, and carries whatever the
                        // examined sequences wrote into it.
                        qITest.AddTest(itest2, true);
                        // Sub-result 4 is added here only when no ACK was found, so it appears
                        // exactly once either way.
                        if (itest4.TestResult != TestResult.PASS)
                        {
                            itest4.UpdateTestResult(TestResult.FAIL);
                            itest4.UpdateTestDesc("TPR unable to log atleast one ACK Response for SRQ/fsk packet");
                            qITest.AddTest(itest4, true);
                        }

                        // Sub-result 3 passes whenever more than two sequences were found, and its
                        // text reports how many.
                        itest3.UpdateTestResult(TestResult.PASS);
                        itest3.UpdateTestDesc("Tester sent sequence of messages i.e, NEGO SRQ/Fsk CE for " + Sequences_List.Count + " times.");
                        qITest.AddTest(itest3, true);

                        // Takes FW_VERIFY_OP_MODE assertions that start after the last packet of
                        // the last sequence.
                        var assersions = qIvalidationhelper.FWassersionMsgs.FindAll(x => x.dStartTime > Sequences_List.Last().Last().dStartTime && x.msgType == MsgType.FW_VERIFY_OP_MODE);
                        // Five assertions are required, and only the first five are checked. Each
                        // value must lie strictly between -75.25 and -15.25, and the first value
                        // outside that range ends the check with FAIL. Example: -40.0 passes,
                        // while -15.0 or -80.0 fails at that reading.
                        if (assersions.Count >= 5)
                        {
                            for (int i = 0; i < 5; i++)
                            {
                                double val = assersions[i].F_operatingFreq_kHz;
                                    if (val > -75.25 && val < -15.25)
                                    { itest5.UpdateTestResult(TestResult.PASS); }
                                    else
                                    {
                                        itest5.UpdateTestResult(TestResult.FAIL);
                                        itest5.UpdateTestDesc("Measured modulation depth is not in limits at " + StaticHelpers.FormatTime(assersions[i].dStartTime, Units.MILLI));
                                        break;
                                    }
                            }
                            // The passing description is only written when no reading failed.
                            if (itest5.TestResult == TestResult.PASS)
                                    itest5.UpdateTestDesc("FSK modulation depth of the first five Response Patterns following data packets following the last inserted data packet sequence are in the limits[-63.25ns ~ -30.25ns]");
                        }
                        else
                        {
                            // Fewer than five assertions after the last sequence makes sub-result
                            // 5 Aborted.
                            itest5.UpdateTestResult(TestResult.Aborted);
                            itest5.UpdateTestDesc("BSUT failed to send atleast 5 Response patterns after last inserted data packet");
                        }
                        qITest.AddTest(itest5, true);
                    }
                    else
                    {
                        // With two or fewer sequences, only sub-result 3 is reported, as Aborted,
                        // and sub-results 2, 4 and 5 are not added.
                        itest3.UpdateTestDesc("Tester unable to send sequence of messages i.e, NEGO SRQ/Fsk CE for 3 times in single Power transfer contract.");
                        itest3.UpdateTestResult(TestResult.Aborted);
                        qITest.AddTest(itest3, true);
                    }
                }
                else
                {
                    // When there are no groups at all, only sub-result 1 is reported, as Aborted.
                    itest1.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                    itest1.UpdateTestResult(TestResult.Aborted);
                    qITest.AddTest(itest1, true);
                }
                
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Sub-results already added stay in qITest, and the
                // method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FULL, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return success;
         
        }
        
        /// <summary>
        /// Reads a scope capture from Filelocation and finds edge crossings over the whole buffer.
        /// It then grades the difference of the average cycle lengths and the spreads of f_op and
        /// f_mod into itest. It returns false only when the cycle difference is too close to zero
        /// to grade, and returns true when the file is missing.
        /// </summary>
        public bool ValidateTestcaseResponse(QITestResult itest,string Filelocation)
        {
            bool success = true;
            if (File.Exists(Filelocation))
            {
                var signal = new QISignalLane();
                signal.ReadSignal(Filelocation, 45);
                signal.UpdateEdgeCrossings(signal.m_Signal.HighValue, signal.m_Signal.LowValue, 0, signal.m_Signal.DataChunkBuffer.Length);

                double cycletime = 0;
                double fOP, fMod;
                signal.GetFrequencyModulationDepth(-15, out cycletime, out fOP, out fMod, ModuleHelperTPR.scopeModeOfRun, null);
                // A cycletime strictly between -5 and 5 is not graded: nothing is written to itest
                // and the method returns false.
                if (!(cycletime > -5 && cycletime < 5))
                {
                    // The value is negated before the inclusive range check. A measured 45 becomes
                    // -45 and passes the range -63.25 to -30.25, while a measured -45 becomes 45
                    // and fails.
                    cycletime = -cycletime;
                    if (cycletime >= -63.25 && cycletime <= -30.25)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("Difference of the average cycle lengths is :" + cycletime.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");

                    // The f_op and f_mod spreads each pass at 8 or below. Each check calls
                    // UpdateTestResult on the same itest after the cycle check.
                    if (fOP <= 8)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("standard deviation of f_op is :" + fOP.ToString("#0.0#") + "ns Limit :[<=8ns]");

                    if (fMod <= 8)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("standard deviation of f_mod is :" + fMod.ToString("#0.0#") + "ns Limit :[<=8ns]");
                }
                else
                    success = false;
            }
            else if(testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                // Without a capture file, itest is only marked Aborted when the overall test
                // result is not already PASS; otherwise itest is left unchanged.
                itest.UpdateTestResult(TestResult.Aborted);
                itest.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.");
            }
            return success;
        }
        
        /// <summary>
        /// Builds a four-entry checklist numbered 1 to 4 in the order Control_Error, NegoPing,
        /// Specific_Request, Control_Error. The Specific_Request entry is matched on its MOd
        /// element, and the count 4 is passed with the list, matching its length.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> temp = new List<StatusMessageElement>();
            temp.Add(new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Any)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            });

            temp.Add(new StatusMessageElement(MsgType.NegoPing, false, 2, MsgDecodedEnum.Any)
            {
                strReceivedExpData = "Tester sent NEGO data packet.",
                strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!"
            });
            temp.Add(new StatusMessageElement(MsgType.Specific_Request, false, 3, MsgDecodedEnum.MOd)
            {
                strReceivedExpData = "Tester sent SRQ/fsk data packet.",
                strNotreceivedExpData = "Tester yet to send SRQ/fsk data packet, please adjust the coil!"
            });
            temp.Add(new StatusMessageElement(MsgType.Control_Error, false, 4, MsgDecodedEnum.Any)
            {
                strReceivedExpData = "Tester sent CE data packet.",
                strNotreceivedExpData = "Tester yet to send CE data packet, please adjust the coil!"
            });
            return new StatusMessage(temp, 4);
        }
    }
}
