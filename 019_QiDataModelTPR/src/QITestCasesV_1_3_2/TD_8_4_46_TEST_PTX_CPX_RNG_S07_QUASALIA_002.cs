/*
 * Runs one compliance test against a tester and base station, then grades the messages it
 * captured. ExecuteTestcase opens a service session and starts test case 47 with a combo coil. It
 * drives contract initiation and load addition, waits for the status sequence built by
 * AddStatusMsgs, and stores the captured messages as one QIvalidationhelper. ValidateTest reads
 * that stored capture, finds repeated NEGO, SRQ/fsk and received-power sequences, and adds
 * sub-results for the power transfer phase, packet fields, ACK response, sequence count and FSK
 * modulation depth. ExecuteTestcase must run first; with nothing captured, ValidateTest only marks
 * the test Aborted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.IO;

using AppFrameWork;
using LordeLix;
using WelriNo;
using TelroTra;
using TelroTraTPR;
using TelbeTix;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or either ValidateTest overload runs,
    /// because they read its TestId and TestResultObject directly.
    /// </summary>
    internal class TD_8_4_46_TEST_PTX_CPX_RNG_S07_QUASALIA_002 : iTestCase
    {
        #region Class Member variables
        /// <summary>
        /// Tester communication object fetched in the constructor; every step drives the tester
        /// through it and decodes captured messages through its objhelper.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets: ExecuteTestcase appends one per selected run, and ValidateTest
        /// grades only the entry at index 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        Dictionary<int, string> Waveformlocation = null;
        string outloaction = "";
        int icount = 0;
        #endregion

        #region CLASS PROPERTIES
        /// <summary>
        /// Holds test case details.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Holds commn module obj.
        /// </summary>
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

        /// <summary>
        /// Class constructor
        /// </summary>
        public TD_8_4_46_TEST_PTX_CPX_RNG_S07_QUASALIA_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            Waveformlocation = new Dictionary<int, string>();
            outloaction = "";
            icount = 0;

        }
        #endregion


        #region Interface Methods implementation
        /// <summary>
        /// Tescase execution:(1) communication, 
        /// (2) to get fw messages for test case, 
        /// and(3) perform necessary coil or load interactions based on test case.
        /// </summary>
        /// <returns>Return status</returns>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // When the test is not selected nothing is captured, so a later ValidateTest finds an
            // empty list and reports Aborted.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region Execute testcase
                // start communication & gain necessary permissions
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                CoilType dt = CoilType.COMBO;
                // Starts test case 47 with the combo coil type held in dt, which is reused for the
                // load step and the stored capture.
                ObjComm.StartTestCase_V_1_3(47, dt, SectionID._5_Number__Power_Transfer_Phase_S03_, true, true);
                // Contract initiation is requested with the FOCUSED coil type, while the load step
                // and the capture below use dt.
                ObjComm.Pol_UserInteractions(TestAction.CONTRACT_INITIATION, CoilType.FOCUSED, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.LOAD_ADD, dt, true, false, false);
                // Blocks until the status sequence from AddStatusMsgs is seen or the five-minute
                // delay parameter runs out; what was captured by then is snapshotted next.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the updated messages as subtest 0 with the coil type, which is the entry
                // ValidateTest later reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_0, dt));
                // Closes the session with the same test id used to open it.
                ObjComm.Stop_Service(testCase.TestId.ToString());
                #endregion
            }
            return bRetVal;
        }

        /// <summary>
        /// Validation of test case. 
        /// </summary>
        /// <returns>Return status</returns>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is graded, and the overload's return value is not used.
                ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                // Without a capture no sub-results are added; only the overall result and its
                // description change.
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bRetVal;
        }
        /// <summary>
        /// Validation:[TD.8.4.46/47]
        ///  1)Verify Power Transfer Phase
        ///  2)Verify SRQ/fsk and RP/0 data packet messages
        ///  3)Verify Sequences
        ///  4)Verify Response of SRQ/fsk
        ///  5)Verify FSK modulation depth for first five response patterns
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                // Five sub-results numbered 1 to 5 are created with TD_8_4_46 labels; only those
                // reached by the checks below are added to qITest.
                QITestResult PTXphase = new QITestResult("TD_8_4_46 : Verify Power Transfer Phase", 1);
                QITestResult SRQfsk_RPdata = new QITestResult("TD_8_4_46 : Verify SRQ/fsk and RP/0 data packet", 2);
                QITestResult Sequence = new QITestResult("TD_8_4_46 : Verify Sequence of packets", 3);
                QITestResult Sr_respense = new QITestResult("TD_8_4_46 : Response of SRQ/fsk", 4);
                QITestResult FSKmoderesponse = new QITestResult("TD_8_4_46 : Verify FSK modulation depth for first five response patterns", 5);
                // In either combo app mode the same five sub-results are recreated under TD_8_4_47
                // labels, with the same numbering.
                if (LordeLix.QIHelper.QIAppmode == QIAppMode.EPP11_Module_3_Combo_A11 || LordeLix.QIHelper.QIAppmode == QIAppMode.EPP25_Module_3_Combo_25W)
                {
                    PTXphase = new QITestResult("TD_8_4_47 : Verify Power Transfer Phase", 1);
                    SRQfsk_RPdata = new QITestResult("TD_8_4_47 : Verify SRQ/fsk and RP/0 data packet", 2);
                    Sequence = new QITestResult("TD_8_4_47 : Verify Sequence of packets", 3);
                    Sr_respense = new QITestResult("TD_8_4_47 : Response of SRQ/fsk", 4);
                    FSKmoderesponse = new QITestResult("TD_8_4_47 : Verify FSK modulation depth for first five response patterns", 5);
                }
                // Starting at FAIL means the later check for a missing ACK sees FAIL unless the
                // ACK path sets PASS.
                Sr_respense.UpdateTestResult(TestResult.FAIL);
                // Splits the capture into groups of messages; an empty result goes to the final
                // else and marks the power transfer phase Aborted.
                var lstfirstset = ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out List<QIMsg> sendrecmessages);
                if (lstfirstset.Count > 0)
                {
                    List<List<QIMsg>> Sequences_List = new List<List<QIMsg>>();
                    // A sequence is a NEGO, an SRQ/fsk and a 16-bit received power packet in this
                    // order of types.
                    List<MsgType> _checktypes = new List<MsgType>() { MsgType.qi_msg_NEGO, MsgType.qi_msg_SRQ_FSK, MsgType._16_bit_Received_Power };
                    QIMsg Negoqimsgs = null, SRqfskmsg = null;
                    for (int imsgcount = 0; imsgcount < lstfirstset.Count; imsgcount++)
                    {
                        // The list is reset for each group, so after the loop it holds only the
                        // group that broke out, or the last group tried.
                        Sequences_List = new List<List<QIMsg>>();
                        var sequences = ObjComm.objhelper.GetListOfQImsgSequencefromList(lstfirstset[imsgcount], _checktypes, -1, true);
                        if (sequences.Count > 0)
                        {
                            Sequences_List.AddRange(sequences);
                           // More than two sequences, i.e. at least three, selects this group and
                           // ends the search. After the loop Sequences_List.Count > 2 therefore
                           // holds only when this break ran; PTXphase is added only on that path
                           // or when no groups exist.
                           if (Sequences_List.Count > 2)
                            {
                                // Power transfer is taken as reached when the group holds any ID
                                // or received-power packet.
                                var v_QIMsgs1st = lstfirstset[imsgcount].Find(x => ((x.msgType == MsgType.qi_msg_ID || x.msgType == MsgType._16_bit_Received_Power)));
                                if (v_QIMsgs1st != null)
                                    PTXphase.UpdateTestResult(TestResult.PASS);
                                else
                                {
                                    PTXphase.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                                    PTXphase.UpdateTestResult(TestResult.Aborted);
                                }
                                qITest.AddTest(PTXphase);
                                break;
                            }
                        } 
                    }
                    if (Sequences_List.Count > 2) //3 times data packets 
                    {
                        for (int iseq = 0; iseq < Sequences_List.Count; iseq++)
                        {
                           // The second message of each sequence is read for the SRQ/fsk fields
                           // and the last one for the RP Mode. A sequence shorter than two
                           // messages throws here, and the catch below logs it.
                           Negoqimsgs = Sequences_List[iseq][1];
                           var lastseq = Sequences_List[iseq].Last();
                            if (Negoqimsgs != null)
                            {
                                var NegotiationEElement = ObjComm.objhelper.GetQIdecodedElement(Negoqimsgs.iMsgElements, MsgDecodedEnum.PCP_Negotiations);
                                var Powerclasselement = ObjComm.objhelper.GetQIdecodedElement(Negoqimsgs.iMsgElements, MsgDecodedEnum.Power_Class);
                                var numofprofeletment = ObjComm.objhelper.GetQIdecodedElement(Negoqimsgs.iMsgElements, MsgDecodedEnum.Number_of_Power_Profiles);
                                // Records this packet's index and start time on the data-packet
                                // sub-result, using the start time for both times.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(SRQfsk_RPdata, Negoqimsgs.GlobalPktIndex, Negoqimsgs.dStartTime, Negoqimsgs.dStartTime);
                                // The fields pass only if PCP negotiations is 3, power class is 0
                                // and the number of power profiles is 3. Any missing element fails
                                // the condition and marks the sub-result Aborted.
                                if ((NegotiationEElement != null && NegotiationEElement.DecodedVal == 3) && (Powerclasselement != null && Powerclasselement.DecodedVal == 0)
                                    && (numofprofeletment != null && numofprofeletment.DecodedVal == 3))
                                {
                                    if (lastseq != null)
                                    {
                                        var Modelement = ObjComm.objhelper.GetQIdecodedElement(lastseq.iMsgElements, MsgDecodedEnum.Mode);
                                        // Mode 0 in the final packet identifies it as RP/0.
                                        if (Modelement != null && Modelement.DecodedVal == 0) //RP packet=0
                                        {
                                            SRQfsk_RPdata.UpdateTestResult(TestResult.PASS);
                                            // Looks up the reply to this packet among all captured
                                            // messages.
                                            SRqfskmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, Negoqimsgs);
                                            if (SRqfskmsg != null && SRqfskmsg.msgType == MsgType.ACK) //ACK
                                            {
                                                // The first ACK sets PASS directly, and the break
                                                // skips the field checks of any later sequences.
                                                Sr_respense.TestResult = TestResult.PASS;
                                                Sr_respense.UpdateTestDesc("Response generated for SRQ/fsk packet at " + StaticHelpers.FormatTime(SRqfskmsg.dStartTime) + " is ACK.");
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(Sr_respense, SRqfskmsg.GlobalPktIndex, SRqfskmsg.dStartTime, SRqfskmsg.dStartTime);
                                                qITest.AddTest(Sr_respense);
                                                // Sr_respense is added to the results here on the
                                                // ACK path; on the other paths it is updated and
                                                // added below.
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            SRQfsk_RPdata.UpdateTestResult(TestResult.Aborted);
                                            SRQfsk_RPdata.UpdateTestDesc("Tester failed to set Mode field in RP packet as 0.");
                                        }
                                    }
                                }
                                else
                                {
                                    SRQfsk_RPdata.UpdateTestResult(TestResult.Aborted);
                                    SRQfsk_RPdata.UpdateTestDesc("Tester failed to set requred fields in SRQ/fsk.");
                                }
                            }
                        }
                        // The data-packet sub-result is added once, after all sequences or the ACK
                        // break.
                        qITest.AddTest(SRQfsk_RPdata);
                        // On every non-ACK path Sr_respense is still FAIL from its initial state;
                        // it gets a description and is added here, so it is added exactly once
                        // either way.
                        if (Sr_respense.TestResult != TestResult.PASS)
                        {
                            Sr_respense.UpdateTestResult(TestResult.FAIL);
                            Sr_respense.UpdateTestDesc("TPR unable to log atleast one ACK Response for SRQ/fsk packet");
                            qITest.AddTest(Sr_respense);
                        }
                        // Passes once three or more sequences were found; with four, for example,
                        // the description reads "for 4 times".
                        Sequence.UpdateTestResult(TestResult.PASS);
                        Sequence.UpdateTestDesc("Tester sent sequence of messages i.e, NEGO SRQ/Fsk RP/0 for " + Sequences_List.Count + " times.");
                        qITest.AddTest(Sequence);
                        // Only firmware modulation responses logged after the end of the last
                        // sequence are counted, so responses to the earlier sequences never enter
                        // the depth check.
                        List<AssersionMsg> modulationresponses = qIvalidationhelper.FWassersionMsgs.FindAll(x => x.dStartTime > Sequences_List.Last().Last().dStartTime && x.msgType == MsgType.qi_fw_RP_MODULATION_RESPONSE);
                        // Fewer than five responses after the last sequence marks the depth check
                        // Aborted instead of grading it.
                        if (modulationresponses.Count >= 5)
                        {
                            for (int i = 0; i < 5; i++)
                            {
                                double F_operatingFreq = modulationresponses[i].F_operatingFreq_kHz;
                                // Each of the first five F_operatingFreq_kHz values must lie
                                // strictly between -75.25 and -15.25. The first one outside, e.g.
                                // -80 at the third response, sets FAIL with its time and stops the
                                // loop.
                                if ((F_operatingFreq > -75.25 && F_operatingFreq < -15.25))
                                {
                                    FSKmoderesponse.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    FSKmoderesponse.UpdateTestResult(TestResult.FAIL);
                                    FSKmoderesponse.UpdateTestDesc("Measured modulation depth is not in limits at " + StaticHelpers.FormatTime(modulationresponses[i].dStartTime));
                                    break;
                                }
                            }
                            // The in-limits description is written only when no response broke the
                            // loop.
                            if (FSKmoderesponse.TestResult == TestResult.PASS)
                                FSKmoderesponse.UpdateTestDesc("FSK modulation depth of the first five Response Patterns following data packets following the last inserted data packet sequence are in the limits[-63.25ns ~ -30.25ns]");
                        }
                        else
                        {
                            FSKmoderesponse.UpdateTestResult(TestResult.Aborted);
                            FSKmoderesponse.UpdateTestDesc("BSUT failed to send atleast 5 Response patterns after last inserted data packet");
                        }
                            // The depth sub-result is added whether it was graded or aborted.
                            qITest.AddTest(FSKmoderesponse);
                    }
                    else
                    {
                        Sequence.UpdateTestDesc("Tester unable to send sequence of messages i.e, NEGO SRQ/Fsk RP/0 for 3 times in single Power transfer contract.");
                        Sequence.UpdateTestResult(TestResult.Aborted);
                        qITest.AddTest(Sequence);
                    }
                }
                else
                {
                    // No groups means no power transfer phase was found, so only this Aborted
                    // sub-result is added.
                    PTXphase.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                    PTXphase.UpdateTestResult(TestResult.Aborted);
                    qITest.AddTest(PTXphase);
                }
              
            }
            catch (Exception exc)
            {
                // The exception is logged with the test id; sub-results already added to qITest
                // stay there.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + exc);
            }
            return bRetVal;
        }

        /// <summary>
        /// Grades one scope capture file into itest. It returns false only when the measured mean
        /// lies within ±5, meaning no usable modulation, and leaves itest unchanged then.
        /// </summary>
        public bool ValidateTestcaseResponse(QITestResult itest, string Filelocation)
        {
            bool retVal = true;
            if (File.Exists(Filelocation))
            {

                QISignalLane collectorLane;
                collectorLane = new QISignalLane();
                collectorLane.ReadSignal(Filelocation, 45);
                // Edge crossings are computed between the signal's high and low values over the
                // whole data buffer before the depth can be measured.
                collectorLane.UpdateEdgeCrossings(collectorLane.m_Signal.HighValue, collectorLane.m_Signal.LowValue, 0, collectorLane.m_Signal.DataChunkBuffer.Length);
                double mean = 0, standarddevsum, MvepStandarddev;
                collectorLane.GetFrequencyModulationDepth(-15, out mean, out standarddevsum, out MvepStandarddev, ModuleHelperTPR.scopeModeOfRun);
                if (!(mean > -5d && mean < 5d))
                {
                    // The sign is flipped before the comparison: a mean of 40 becomes -40 and
                    // passes the inclusive [-63.25, -30.25] range, while a mean of -40 becomes 40
                    // and fails.
                    mean = -mean;
                    if (mean >= -63.25 && mean <= -30.25)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("Difference of the average cycle lengths is :" + mean.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");
                    // The three checks run one after another on the same result; a FAIL from
                    // any of them stays, as a later PASS does not replace a FAIL.
                    if (standarddevsum <= 8)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    // The spread of f_op must be at most 8 ns.
                    itest.UpdateTestDesc("standard deviation of f_op is :" + standarddevsum.ToString("#0.0#") + "ns Limit :[<=8ns]");
                    if (MvepStandarddev <= 8)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    // The spread of f_mod must be at most 8 ns, the same limit as f_op.
                    itest.UpdateTestDesc("standard deviation of f_mod is :" + MvepStandarddev.ToString("#0.0#") + "ns Limit :[<=8ns]");
                }
                else
                    retVal = false;
            }
            else if (testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                // A missing file aborts itest only if the overall test has not passed; otherwise
                // itest is untouched and true is returned.
                itest.UpdateTestResult(TestResult.Aborted);
                itest.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.");
            }
            return retVal;
        }

        /// <summary>
        /// Builds the status sequence that waitforvalidMsgs waits for: ID, NEGO, SRQ/fsk and
        /// received power at positions 1 to 4, each with a message shown when seen and when still
        /// missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stequencelement = new List<StatusMessageElement>();
            StatusMessageElement smStspingmsg = new StatusMessageElement(MsgType.qi_msg_ID, false, 1, MsgDecodedEnum.Manufacturer_s_code, null);
            smStspingmsg.strReceivedExpData = "Tester establishes Communication with BSUT.";
            smStspingmsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            stequencelement.Add(smStspingmsg);
            StatusMessageElement smNegomessage = new StatusMessageElement(MsgType.qi_msg_NEGO, false, 2, MsgDecodedEnum.Manufacturer_s_code, null);
            smNegomessage.strReceivedExpData = "Tester sent NEGO data packet.";
            smNegomessage.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            stequencelement.Add(smNegomessage);
            StatusMessageElement smSrqfskmsg = new StatusMessageElement(MsgType.qi_msg_SRQ_FSK, false, 3, MsgDecodedEnum.Number_of_Power_Profiles, null);
            smSrqfskmsg.strReceivedExpData = "Tester sent SRQ/fsk data packet.";
            smSrqfskmsg.strNotreceivedExpData = "Tester yet to send SRQ/fsk data packet, please adjust the coil!";
            stequencelement.Add(smSrqfskmsg);
            // Only the received-power step carries an expected decoded value, Mode 0; the other
            // steps pass null.
            StatusMessageElement smRPmsg = new StatusMessageElement(MsgType._16_bit_Received_Power, false, 4, MsgDecodedEnum.Mode, 0);
            smRPmsg.strReceivedExpData = "Tester sent RP/0 data packet.";
            smRPmsg.strNotreceivedExpData = "Tester yet to send RP/0 data packet, please adjust the coil!";
            stequencelement.Add(smRPmsg);
            // The count 4 matches the four elements added above.
            return new StatusMessage(stequencelement, 4);
        }
        #endregion
    }
}
