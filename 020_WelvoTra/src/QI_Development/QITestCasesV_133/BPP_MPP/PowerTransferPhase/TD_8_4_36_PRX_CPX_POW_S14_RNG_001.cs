/*
 * Runs test 0x24 on the tester with the same execute-then-validate sequence as the other power
 * transfer cases, storing one message capture for validation. ValidateSubtest first checks that at
 * least 500 RP packets were logged and keeps the first 500. It then takes the power transfer phase
 * messages and their renegotiation sequences. It compares the XBP mask value from the last SRQ
 * with NEGO request type 1 against 5. For each sequence it checks the RP packet that follows the
 * sequence's first packet; CheckRequiredPackets supplies the allowed types. Exceptions are logged
 * and not rethrown.
 */
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_36_PRX_CPX_POW_S14_RNG_001 : iTestCase
    {
        #region Public Properties  

        private QI_TesterCommCfg m_ObjComm = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;

        /// <summary>
        /// ValidateTest uses only the first helper in this list.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #endregion

        #region	 Constructors
        public TD_8_4_36_PRX_CPX_POW_S14_RNG_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Sets the same phase-check flag through the ModuleHelperTPT type before any run.
            WelvoTra.ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        #endregion

        public bool ExecuteTestcase()
        {
            var ret = false;
            ObjComm.Start_Service(testCase.TestId);
            // When unselected, nothing is captured and ValidateTest fails the test with the setup
            // message.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Test number 0x24 in the FNPT section, with one run and a standard coil.
                ObjComm.startTestCase_V201(SectionID_V201.FNPT, 0x24 /*36*/, 1, CoilType.StandardCoilSet2013);
                ObjComm.waitforvalidMsgs(iEstTimeSecs: ObjComm.QITimingParameters._10_MinutesDelay, iPrevIndex: ObjComm.iFWmsupdateCount, statusmsgdatalst: AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return ret;
        }

        public bool ValidateTest()
        {
            var ret = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes the result object's current TestResult back through UpdateTestResult
                    // after ValidateSubtest has added its subresults.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFO, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return ret;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            var ret = false;
            var tr1 = new QITestResult("TD_8_4_36 : Verify PRx sent 500 data packets", 1);
            var tr2 = new QITestResult("TD_8_4_36 : Verify Nego data packet", 2);
            var tr3 = new QITestResult("TD_8_4_36 : Verify Guaranteed Load Power ", 3);
            var tr4 = new QITestResult("TD_8_4_36 : verify logged data packets", 4);
            try
            {
                // All RP packets from the capture. With 620 of them, the list is cut to the first
                // 500. The follow-up lookups below search this list, so a sequence starting beyond
                // the 500th RP packet is not checked.
                List<QIMsg> RespCount = QiPktData.qIMsgs.FindAll(v => v.msgCategory == MsgCategory.RP);
                if (RespCount.Count >= 500)
                {
                    RespCount = RespCount.Take(500).ToList();

                    tr1.UpdateTestDesc("TPT logged first 500 received data packets");
                    ObjComm.objhelper.UpdateTestResultswithMapping(tr1, RespCount.First().GlobalPktIndex, RespCount.First().dStartTime, RespCount.Last().dStopTime, "TPT logged more than 500 data packet");
                    tr1.UpdateTestResult(TestResult.PASS);
                    testobj.AddTest(tr1);
                }
                else
                {
                    // A shortfall is recorded with the count, but the renegotiation checks still
                    // run.
                    tr1.UpdateTestResult(TestResult.FAIL);
                    tr1.UpdateTestDesc("TPT logged " + RespCount.Count.ToString() + " data packet");
                    testobj.AddTest(tr1);
                }
                // Follow-up packets of any proprietary type are skipped and leave tr4 unchanged.
                List<MsgType> PRB = CommonHelper.allPropMsgTypes;

                // When no power transfer phase messages are returned, tr2, tr3 and tr4 are never
                // added.
                var SS = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase);
                if (SS != null)
                {
                    // Each entry is a list of packets from one renegotiation. An empty result
                    // fails tr4, not tr2.
                    var renegSequence = ObjComm.objhelper.GetRenegotiateSequence(SS.qIMsgs);
                    if (renegSequence.Count > 0)
                    {
                        tr2.UpdateTestResult(TestResult.PASS);
                        tr2.UpdateTestDesc("TPT has logged the Nego data packet");
                        testobj.AddTest(tr2);
                        bool PowerLevelChecked = false;
                        // Flattens all sequences and keeps SRQ packets whose NEGO_Request_Type
                        // decodes to 1.
                        var NegpPkt = renegSequence.SelectMany(innerList => innerList)
                                    .Where(element => element.msgType == MsgType.Specific_Request && element.iMsgElements.GetMsgElement(MsgDecodedEnum.NEGO_Request_Type).DecodedVal == 1).ToList();
                        if (NegpPkt.Count > 0)
                        {
                            // Only the last matching packet is judged: a mask value of 5 passes
                            // and 6 fails.
                            if (NegpPkt.Last().iMsgElements.GetMsgElement(MsgDecodedEnum.NEGO_XBP_Combination_Bit_Mask).DecodedVal <= 5)
                            {
                                PowerLevelChecked = true;
                                tr3.UpdateTestResult(TestResult.PASS);
                                tr3.UpdateTestDesc("TPT logged Guaranteed Load Power level is 5 W ");
                                testobj.AddTest(tr3);
                            }
                            else
                            {
                                tr3.UpdateTestResult(TestResult.FAIL);
                                tr3.UpdateTestDesc("TPT logged Guaranteed power level greater than 5 W");
                                testobj.AddTest(tr3);
                            }
                        }
                        else
                        {
                            tr3.UpdateTestResult(TestResult.FAIL);
                            tr3.UpdateTestDesc("SRQ/gp packet was not logged");
                            testobj.AddTest(tr3);
                        }

                        // The follow-up packet check runs whatever the power level result is.
                        if (renegSequence.Count > 0)
                        {
                            foreach (var PktList in renegSequence)
                            {
                                // The index must leave room for a following packet; a sequence
                                // whose first packet is the last RP, or is not among the first 500
                                // RP packets, is skipped.
                                var index = RespCount.IndexOf(PktList[0]);
                                if (index >= 0 && index < RespCount.Count - 1)
                                {
                                    var nextmsg = RespCount[index + 1];
                                    if (!PRB.Contains(nextmsg.msgType))
                                    {
                                        // An SRQ follow-up with request type 2 marks tr4 as not
                                        // passed and records the SRQ/rpr description.
                                        if (!(nextmsg.msgType == MsgType.Specific_Request && nextmsg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.NEGO_Request_Type).DecodedVal == 2))
                                        {
                                            // Any other follow-up passes or fails tr4 by
                                            // membership in the CheckRequiredPackets list.
                                            bool CheckMaxPackets = CheckRequiredPackets(nextmsg);
                                            if (CheckMaxPackets)
                                            {
                                                // tr4 passes only while no earlier renegotiation
                                                // had a disallowed follow-up.
                                                tr4.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                tr4.UpdateTestResult(default(TestResult));
                                            }
                                        }
                                        else
                                        {
                                            tr4.UpdateTestResult(default(TestResult));
                                            tr4.UpdateTestDesc("TPT logged SRQ/rpr data packet");
                                        }
                                    }
                                }
                            }
                            // If no follow-up was checked, tr4 is never set to PASS and falls
                            // through to one of the branches below.
                            if (tr4.TestResult == TestResult.PASS)
                            {
                                // The mapping spans from the first packet of the first sequence to
                                // the last packet of the last sequence.
                                if (renegSequence.Count > 0)
                                    ObjComm.objhelper.UpdateTestResultswithMapping(tr4, renegSequence.First().First().GlobalPktIndex, renegSequence.First().First().dStartTime, renegSequence.Last().Last().dStopTime, $"All logged data packets are in the set {{ GRQ, SRQ (with the exception of SRQ/rpr), WPID }}");
                                else
                                    tr4.UpdateTestDesc($"All logged data packets are in the set {{ GRQ, SRQ (with the exception of SRQ/rpr), WPID }}");
                                testobj.AddTest(tr4);
                            }
                            else if (tr3.TestResult == TestResult.FAIL)
                            {
                                // tr4 is added undecided with the power level message when tr3 has
                                // failed.
                                tr4.UpdateTestDesc($"TPT logged Guaranteed power level is greater than 5 W");
                                testobj.AddTest(tr4);
                            }
                            else
                            {
                                tr4.UpdateTestDesc($"All logged data packets are not in the set {{ GRQ, SRQ (with the exception of SRQ/rpr), WPID }}");
                                testobj.AddTest(tr4);
                            }
                        }
                    }
                    else
                    {
                        // Only tr4 is recorded here; tr2 and tr3 are not added when no
                        // renegotiation sequence exists.
                        tr4.UpdateTestResult(TestResult.FAIL);
                        tr4.UpdateTestDesc("TPT has not logged an Reneg data packet");
                        testobj.AddTest(tr4);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFO, System.Reflection.MethodBase.GetCurrentMethod().Name + ex?.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Allowed follow-up types: General_Request, Specific_Request and WPID_MSB.
        /// </summary>
        private bool CheckRequiredPackets(iMsg msg)
        {
            List<MsgType> required = new List<MsgType> { MsgType.General_Request, MsgType.Specific_Request, MsgType.WPID_MSB, MsgType.WPID_MSB };
            return required.Contains(msg.msgType);
        }
        /// <summary>
        /// Builds the status message passed to waitforvalidMsgs, with an empty element list and the
        /// value 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            StatusMessage sM3;
            List<StatusMessageElement> sM3E = new List<StatusMessageElement>();
            sM3 = new StatusMessage(sM3E, 1);
            return sM3;
        }
    }

}
