/*
 * Checks captured wireless-power message traces against expected patterns and records pass, fail
 * or check-error outcomes, descriptions, mappings and measurements on a QITestResult. For
 * cloaking, iterrateCLoakSequencedPhase collects up to five cloak, ping and detach groups into a
 * flat list of at most fifteen messages, and verifytdactiveCloakSequence and verifyTCloackDetect
 * read it three entries at a time to time what follows each detach. For full mode,
 * UpdateMPP_Fullmode_Data locates a chain of phases, each looked up from the index of the one
 * before, and compares them with templates built by the Get_* builders through
 * CompareExpectedMessageSequnceList, which returns true on a mismatch.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR
{
    public partial class MPP_Helper
    {
        #region verification methods

        /// <summary>
        /// Passes when the number of Extended_Control_Error messages, less XCECountignore, is at
        /// most limit. The messages counted are those from the load-dump message index (inclusive)
        /// up to the first later stabilize assertion's index (exclusive). Example: 7 messages,
        /// ignore 2 and limit 5 give 5, which passes; with limit 4 it fails.
        /// </summary>
        public void verify_OVP_XCE_Count_DuringLoadDump(List<QIMsg> Allmssgs, QITestResult itest1, AssersionMsg _400MALoad, List<AssersionMsg> xceStablizeList,int limit, QI_TesterCommCfg objComm, int XCECountignore = 0)
        {
            // Find returns the first entry in list order that starts after the load dump. If
            // xceStablizeList is not in time order, that entry need not be the earliest later
            // point.
            AssersionMsg xceIdealAfterLOadDump = xceStablizeList.Find(x => x.dStartTime > _400MALoad.dStartTime);
            if (xceIdealAfterLOadDump == null)
            {
                itest1.UpdateTestResult(TestResult.Check_ErrorDetails);
                itest1.UpdateTestDesc($"Extended Control Error was not stabilized after load dump to {_400MALoad.EloadValue}mA" , -1);
                return;
            }
            // A null Allmssgs yields an empty list, so the method takes the check-error branch
            // below instead of throwing.
            List<QIMsg> xceMessages = Allmssgs?.FindAll(x => x.iMsgInd >= _400MALoad.iMsgInd && x.msgType == MsgType.Extended_Control_Error && x.iMsgInd < xceIdealAfterLOadDump.iMsgInd) ?? new List<QIMsg>();

            // Ignoring more messages than were found gives a negative count, which is treated like
            // an empty window. A count of exactly 0 from a non-empty window still reaches the
            // limit test, so 2 messages with ignore 2 and limit 0 pass.
            int actualMsgcount = xceMessages.Count - XCECountignore;
            
            if (xceMessages.Count == 0 || actualMsgcount < 0)
            {
                itest1.UpdateTestResult(TestResult.Check_ErrorDetails);
                itest1.UpdateTestDesc($" XCE data packet count is 0",-1);
            }
            else if (actualMsgcount <= limit)
            {
                itest1.UpdateTestResult(TestResult.PASS);

                // The mapping spans from the first XCE message's start to the last one's stop. It
                // covers the whole window, not just the messages counted after ignoring.
                UpdateTestResultswithMapping(itest1, xceMessages.FirstOrDefault().GlobalPktIndex, xceMessages.FirstOrDefault().dStartTime, xceMessages.LastOrDefault().dStopTime, $"Final number of XCE count: {actualMsgcount} is ≤ {limit} packets");
            }
            else
            {
                itest1.UpdateTestResult(TestResult.FAIL);
                UpdateTestResultswithMapping(itest1, xceMessages.FirstOrDefault().GlobalPktIndex, xceMessages.FirstOrDefault().dStartTime, xceMessages.LastOrDefault().dStopTime, $" Final number of XCE count: {actualMsgcount} is > {limit} packets");

            }

        }
        /// <summary>
        /// Returns the messages in cloak, ping, detach order for each group and stops at fifteen
        /// entries. If the rounds run out first, the list is shorter. Any missing phase or packet
        /// writes a description and returns null without setting a test result. The foreach only
        /// bounds the number of rounds, because each round passes the whole phases list to
        /// GetExpectedQIphase.
        /// </summary>
        public List<QIMsg> iterrateCLoakSequencedPhase(QITestResult itest, List<QIPhaseControl> phases)
        {
            // Holds the index field of the last detach phase found. It is handed to the next
            // round's cloak search so that search is anchored after this group rather than at 0.
            int prevMsgInd = 0;
            List<QIMsg> cLoakSeq = new List<QIMsg>();

            foreach (var phase in phases)
            {
                //Search for cloak Phase then ping then detach in every loop 
                QIPhaseControl cloakphase = GetExpectedQIphase(phases, Phase_Type.Cloak_Phase, prevMsgInd, 0, MsgType.Cloak);
                if (cloakphase != null)
                {
                    // Only tester-sent CLOAK messages whose CLOAK_LISTEN element is 0 qualify.
                    var cloak = cloakphase.qIMsgs.Find(x => x.msgType == MsgType.Cloak && x.IsTesterMsg && x.iMsgElements.GetMsgElement(MsgDecodedEnum.CLOAK_LISTEN).ParamValue == 0); //query cloak packet of length 0 i.e (CLOAK,0,0) 
                    // If no tester CLOAK with a listen value of 0 is in the phase, the three-packet
                    // grouping the verifiers rely on cannot be built, so it is reported as missing.
                    if (cloak == null)
                    {
                        itest.UpdateTestDesc("cloak packet was not found in cloaking sequence" , -1);
                        return null;
                    }
                    cLoakSeq.Add(cloak);
                    // The ping and detach lookups each receive the index of the phase just found,
                    // which chains the three phases in order.
                    QIPhaseControl pingPhase = GetExpectedQIphase(phases, Phase_Type.SSAPing, cloakphase.index, 0, MsgType.SSA_Ping);
                    if (pingPhase != null)
                    {
                        var ping = pingPhase.qIMsgs.Find(x => x.msgType == MsgType.SSA_Ping);//query 2D packet
                        // Find can return null here, and then the sequence is reported as missing.
                        if (ping == null)
                        {
                            itest.UpdateTestDesc("ping packet was not found in cloaking sequence" , -1);
                            return null;
                        }
                        cLoakSeq.Add(ping);
                        QIPhaseControl phasedetach = GetExpectedQIphase(phases, Phase_Type.Detach, pingPhase.index, 0, MsgType.DETACH);
                        if (phasedetach != null)
                        {
                            QIMsg detach = phasedetach.qIMsgs.Find(x => x.msgType == MsgType.DETACH);//query detach msg 
                            cLoakSeq.Add(detach);
                            prevMsgInd = phasedetach.index;
                        }
                        else
                        {
                            itest.UpdateTestDesc("detach phase was not found in cloaking sequence" , -1);
                            return null;
                        }
                    }
                    else
                    {
                        itest.UpdateTestDesc("ping phase was not found in cloaking sequence" , -1);
                        return null;
                    }
                }
                else
                {
                   itest.UpdateTestDesc("cloak phase was not found in cloaking sequence" , -1);
                    return null;
                }

                // Five groups of three entries. Returning here keeps later cloak cycles out of the
                // list, which the verifiers index as offsets 0 to 14.
                if (cLoakSeq.Count == 15)
                    return cLoakSeq;
            }
            return cLoakSeq;
        }
        /// <summary>
        /// Measures tdActive, the time from each group's detach (offset i+2) to the first SSA_Ping
        /// in msglist with a larger iMsgInd, and requires 2 ms to 5 ms. Example: 3.4 ms passes; 1.5
        /// ms or 6 ms fails the test and maps that interval. Returns true with PASS or FAIL once i
        /// reaches 15. Returns false with Check_ErrorDetails for an incomplete group, or false with
        /// FAIL when the list ends on a group boundary below fifteen, including an empty list.
        /// </summary>
        public bool verifytdactiveCloakSequence(QITestResult itest, List<QIMsg> cLoakSeq, List<QIMsg> msglist, List<Measurement> m_MeasurementObj = null)
        {
            // Becomes true on the first out-of-range delay and stays true. One bad group fails the
            // test while every group is still measured and described.
            bool bresult = false;
            double cloakdelay = 0;
            QIMsg pingAfter = null;
            // i moves to the start of each three-entry group and count numbers the groups from 1
            // for the descriptions. Both advance once per pass: count in the loop header and i at
            // the bottom.
            for (int i = 0, count = 1; i < cLoakSeq.Count; count++)
            {
                if (i + 2 < cLoakSeq.Count)
                {
                    pingAfter = msglist.Find(x => x.iMsgInd > cLoakSeq[i + 2].iMsgInd && x.msgType == MsgType.SSA_Ping);
                    // A detach with no later ping adds no description or measurement for that
                    // group and does not fail the test by itself.
                    if (pingAfter != null)
                    {
                        cloakdelay = pingAfter.dStartTime - cLoakSeq[i + 2].dStartTime;
                        if (cloakdelay < 2E-3 || cloakdelay > 5E-3)
                        {
                            bresult = true;
                            UpdateTestResultswithMapping(itest, cLoakSeq[i + 2].GlobalPktIndex, cLoakSeq[i + 2].dStartTime, pingAfter.dStartTime, "");
                        }
                        itest.UpdateTestDesc($"Measured tdActive {count} is {cloakdelay.FormatTime(Units.SECONDS)} at {cLoakSeq[i + 2].dStartTime.FormatTime(Units.SECONDS)}" , -1);
                        // The delay in seconds is multiplied by 1000 and stored with the milli
                        // prefix, so 0.0034 s is recorded as 3.4. The detach start time, as text,
                        // is the key.
                        m_MeasurementObj?.Add(UpdateMeasurementObj_MPP(MeasurmentType.tdactive, Convert.ToString(cLoakSeq[i + 2].dStartTime), cloakdelay * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                    }

                }
                else
                {
                    itest.UpdateTestResult(TestResult.Check_ErrorDetails);
                    itest.UpdateTestDesc("expected cloaking sequence was not found, verify & rerun" , -1);
                    return false;
                }
                // Adding 3 per group makes i equal 15 only after the fifth group, where cLoakSeq[i
                // - 1] is the last detach at offset 14. A list longer than fifteen also stops
                // here.
                if ((i += 3) == 15)//last detach
                {
                    if (!bresult)
                    {
                        // pingAfter holds the result from the last group, and the mapping is skipped
                        // if that detach had no following ping.
                        if (pingAfter != null)
                            UpdateTestResultswithMapping(itest, cLoakSeq[i - 1].GlobalPktIndex, cLoakSeq[i - 1].dStartTime, pingAfter.dStartTime, "");
                        itest.UpdateTestResult(TestResult.PASS);
                    }
                    else itest.UpdateTestResult(TestResult.FAIL);
                    return true;
                }
            }
            // For 6 entries, i goes 0, 3, 6 and the loop ends here without reaching 15.
            itest.UpdateTestResult(TestResult.FAIL);
            return false;
        }

        /// <summary>
        /// Measures TCloakDetect as the time from each group's detach to the next DETACH in msglist
        /// with a larger iMsgInd, requiring 0.19 s to 0.21 s. Example: 0.200 s passes and is stored
        /// as 200; 0.185 s fails that group and maps it. A missing DETACH or an incomplete group
        /// returns false with Check_ErrorDetails. The fifth group returns true with PASS or FAIL.
        /// </summary>
        public bool verifyTCloackDetect(QITestResult itest, List<QIMsg> cLoakSeq, List<QIMsg> msglist, List<Measurement> m_MeasurementObj = null)
        {
            
            bool bresult = false;
            QIMsg detach;
            double cloakdelay=0;
            for (int i = 0, count = 1; i < cLoakSeq.Count; count++)
            {
                if (i + 2 < cLoakSeq.Count)
                {
                    detach = msglist.Find(x => x.iMsgInd > cLoakSeq[i + 2].iMsgInd && x.msgType == MsgType.DETACH);
                    if (detach != null)
                    {
                        cloakdelay = detach.dStartTime - cLoakSeq[i + 2].dStartTime;
                        // Both bounds are inclusive for a pass: exactly 0.19 s or 0.21 s is
                        // accepted.
                        if (cloakdelay < 0.19 || cloakdelay > 0.21)
                        {
                            bresult = true;
                            UpdateTestResultswithMapping(itest, cLoakSeq[i + 2].GlobalPktIndex, cLoakSeq[i + 2].dStartTime, detach.dStartTime, "");
                        }
                        itest.UpdateTestDesc($"Measured TCloakDetect {count} is {cloakdelay.FormatTime(Units.SECONDS)} at {cLoakSeq[i + 2].dStartTime.FormatTime(Units.SECONDS)}" , -1);
                        m_MeasurementObj?.Add(UpdateMeasurementObj_MPP(MeasurmentType.TD_CLOAK_DETECT, Convert.ToString(cLoakSeq[i + 2].dStartTime), cloakdelay * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                    }
                    else
                    {
                        itest.UpdateTestResult(TestResult.Check_ErrorDetails);
                        itest.UpdateTestDesc("Second ping was not found in Cloaking sequence, verify & rerun" , -1);
                        return false;
                    }
                }
                else
                {
                    itest.UpdateTestResult(TestResult.Check_ErrorDetails);
                    itest.UpdateTestDesc("expected cloaking sequence was not found, verify & rerun" , -1);
                    return false;
                }
                if ((i += 3) == 15)//last detach
                {
                    if (!bresult)
                    {
                        itest.UpdateTestResult(TestResult.PASS);
                        // detach is the one found for the fifth group, so the mapping runs from
                        // the detach at offset 14 to the DETACH after it.
                        UpdateTestResultswithMapping(itest, cLoakSeq[i - 1].GlobalPktIndex, cLoakSeq[i - 1].dStartTime, detach.dStartTime, "");
                    }
                    else itest.UpdateTestResult(TestResult.FAIL);

                    return true;
                }
            }
            // Reached when the list ends on a group boundary below fifteen entries, for example an
            // empty list. The test result is left unchanged.
            return false;
            
        }

        #endregion

        #region MPP Full mode Verification helper methods 
        /// <summary>
        /// Requires six phases in a chain: ID/configuration, SSAPingResponse and Static_PT for 128
        /// kHz, then the same three for 360 kHz. The first five are compared with templates; the
        /// final Static_PT only has to exist. A missing phase or a mismatch sets Check_ErrorDetails
        /// and returns false. Success returns true and leaves the test result for the caller.
        /// </summary>
        public bool UpdateMPP_Fullmode_Data(List<QIPhaseControl> qIphases, QITestResult testobj)
        {
            bool bresult = true;
            if (qIphases.Count > 0)
            {
                
                //Validate 128 & 360 kHz ID_CFG Phase
                QIPhaseControl id_CfgPhase = GetExpectedQIphase(qIphases, Phase_Type.Identification_And_Configuration_Phase);
                if (id_CfgPhase != null)
                {
                    //Validate 128kHz ID_CFG sequence
                    List<QIMsg> expectedMsglist = new List<QIMsg>();
                    // The builder fills the list passed in, so its return value is not needed
                    // here.
                    Get_128_360kHzIDCFG_PhaseSequence(expectedMsglist);
                    // CompareExpectedMessageSequnceList returns true on a mismatch or an empty
                    // list, so isPacketFound being true is the failure path.
                    bool isPacketFound = CompareExpectedMessageSequnceList(expectedMsglist, id_CfgPhase.qIMsgs);
                    if (isPacketFound)
                    {
                        testobj.UpdateTestResult(TestResult.Check_ErrorDetails);
                        testobj.UpdateTestDesc($"Expected packet sequence was not found in {id_CfgPhase.PhaseType}, Verify setup and Rerun" , -1);
                        return false;
                    }


                    // Passing id_CfgPhase.index ties this lookup to the configuration phase just
                    // checked. Each later lookup does the same with the phase before it.
                    QIPhaseControl _128kHzNegPhase = GetExpectedQIphase(qIphases, Phase_Type.SSAPingResponse, id_CfgPhase.index);
                    if (_128kHzNegPhase != null)
                    {
                        Get_128kHzNegPhasesequence(out expectedMsglist);
                        isPacketFound = CompareExpectedMessageSequnceList(expectedMsglist, _128kHzNegPhase.qIMsgs);
                        if (isPacketFound)
                        {
                            testobj.UpdateTestResult(TestResult.Check_ErrorDetails);
                            testobj.UpdateTestDesc($"Expected packet sequence was not found in {_128kHzNegPhase.PhaseType}, Verify setup and Rerun" , -1);
                            return false;
                        }

                        QIPhaseControl _128kHzPtPhase = GetExpectedQIphase(qIphases, Phase_Type.Static_PT, _128kHzNegPhase.index);
                        if (_128kHzPtPhase != null)
                        {
                            // The template's single entry carries an element. It therefore matches
                            // if any message in the phase holds PING_OP equal to 12, whatever that
                            // message's type.
                            expectedMsglist = Get_128kHzPTPhaseSequence();
                            isPacketFound = CompareExpectedMessageSequnceList(expectedMsglist, _128kHzPtPhase.qIMsgs);
                            if (isPacketFound)
                            {
                                testobj.UpdateTestResult(TestResult.Check_ErrorDetails);
                                testobj.UpdateTestDesc($"Expected packet sequence was not found in {_128kHzPtPhase.PhaseType}, Verify setup and Rerun" , -1);
                                return false;
                            }

                            QIPhaseControl _360_id_cfgPhase = GetExpectedQIphase(qIphases, Phase_Type.Identification_And_Configuration_Phase, _128kHzPtPhase.index);
                            if ( _360_id_cfgPhase!= null)
                            {
                                expectedMsglist = new List<QIMsg>();
                                Get_128_360kHzIDCFG_PhaseSequence(expectedMsglist);
                                isPacketFound = CompareExpectedMessageSequnceList(expectedMsglist, _360_id_cfgPhase.qIMsgs);
                                if (isPacketFound)
                                {
                                    testobj.UpdateTestResult(TestResult.Check_ErrorDetails);
                                    testobj.UpdateTestDesc($"Expected packet sequence was not found in {_360_id_cfgPhase.PhaseType}, Verify setup and Rerun" , -1);
                                    return false;
                                }

                                QIPhaseControl _360kHzNegPhase = GetExpectedQIphase(qIphases, Phase_Type.SSAPingResponse, _360_id_cfgPhase.index);
                                if (_360kHzNegPhase != null)
                                {
                                    Get_360kHzNegPhasesequence(out expectedMsglist);
                                    isPacketFound = CompareExpectedMessageSequnceList(expectedMsglist, _360kHzNegPhase.qIMsgs);
                                    if (isPacketFound)
                                    {
                                        testobj.UpdateTestResult(TestResult.Check_ErrorDetails);
                                        testobj.UpdateTestDesc($"Expected packet sequence was not found in {_360kHzNegPhase.PhaseType}, Verify setup and Rerun" , -1);
                                        return false;
                                    }

                                    // Unlike the earlier phases, this Static_PT phase is not
                                    // compared with a template.
                                    QIPhaseControl _360kHzPtPhase = GetExpectedQIphase(qIphases, Phase_Type.Static_PT, _360kHzNegPhase.index);
                                    if (_360kHzPtPhase == null)
                                    {
                                        testobj.UpdateTestResult(TestResult.Check_ErrorDetails);
                                        testobj.UpdateTestDesc($"Expected packet sequence was not found in {Phase_Type.Static_PT}, Verify setup and Rerun" , -1);
                                        return false;
                                    }
                                }
                                else
                                {
                                    testobj.UpdateTestResult(TestResult.Check_ErrorDetails);
                                    testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun" , -1);
                                    return false;
                                }

                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Check_ErrorDetails);
                                testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun" , -1);
                                return false;
                            }

                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Check_ErrorDetails);
                            testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun" , -1);
                            return false;
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check_ErrorDetails);
                        testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun" , -1);
                        return false;
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Check_ErrorDetails);
                    testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun" , -1);
                    return false;
                }
            }
            else
            {
                testobj.UpdateTestResult(TestResult.Check_ErrorDetails);
                testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun" , -1);
                return false;
            }
            // bresult is never set to false, so reaching here means every phase was found and
            // matched.
            return bresult;
        }
        /// <summary>
        /// Builds a one-entry template: an End_Power_Transfer message whose first element is
        /// PING_OP with value 12. The comparer matches it on that element alone.
        /// </summary>
        private List<QIMsg> Get_128kHzPTPhaseSequence()
        {
            List<QIMsg> expectedMsglist = new List<QIMsg>();
            QIMsg _128kHzPTPhase = new QIMsg();
            //Static_PT phase
            _128kHzPTPhase.msgType = MsgType.End_Power_Transfer;
            QIMsgElement id_cfg_Element = new QIMsgElement();
            id_cfg_Element.msgDecoded = MsgDecodedEnum.PING_OP;
            id_cfg_Element.ParamValue = 12;
            _128kHzPTPhase.iMsgElements.Add(id_cfg_Element);
            expectedMsglist.Add(_128kHzPTPhase);
            return expectedMsglist;
        }

        /// <summary>
        /// Appends WRITE, MPP_GPP_Write and READ entries with no elements, which the comparer
        /// requires by type in increasing message-index order. The entries are appended to the
        /// caller's list, so each caller passes a fresh list to avoid duplicates.
        /// </summary>
        private List<QIMsg> Get_128_360kHzIDCFG_PhaseSequence(List<QIMsg> expectedMsglist)
        {
            //1. WRITE, 0x071028 (ID configuration registers), B[0:6] = 16
            QIMsg _128kHzIDCfgPhase = new QIMsg();
            _128kHzIDCfgPhase.msgType = MsgType.WRITE;
            expectedMsglist.Add(_128kHzIDCfgPhase);
            //2 . WRITE, 0x071030(GPP configuration registers), B[15] = 1.
            _128kHzIDCfgPhase = new QIMsg();
            _128kHzIDCfgPhase.msgType = MsgType.MPP_GPP_Write;
            expectedMsglist.Add(_128kHzIDCfgPhase);

            //3 . READ, 0x071030, 0x07103C(GPP configuration registers)
            _128kHzIDCfgPhase = new QIMsg();
            _128kHzIDCfgPhase.msgType = MsgType.READ;
            expectedMsglist.Add(_128kHzIDCfgPhase);
            return expectedMsglist;
        }
        /// <summary>
        /// Builds the 128 kHz negotiation template: PMC_Write entries with PMC_TrigBits 0 and 8,
        /// then MPP_Enable entries with MPP_EN_PacketBits 242, 240, 5 and 0. Every entry carries an
        /// element, so only each value's presence in the phase is checked, not order or msgType.
        /// </summary>
        private void Get_128kHzNegPhasesequence(out List<QIMsg> expectedMsglist)
        {
            QIMsg _128kHzNegPhase = new QIMsg();
            expectedMsglist = new List<QIMsg>();
            //1. WRITE, 0x070018 (PMC registers) followed by a read, B[12:13] = 0
            _128kHzNegPhase = new QIMsg();
            _128kHzNegPhase.msgType = MsgType.PMC_Write;
            QIMsgElement _128kHzNegPhaseMsg = new QIMsgElement();
            _128kHzNegPhaseMsg.msgDecoded = MsgDecodedEnum.PMC_TrigBits;
            _128kHzNegPhaseMsg.ParamValue = 0;
            _128kHzNegPhase.iMsgElements.Add(_128kHzNegPhaseMsg);
            expectedMsglist.Add(_128kHzNegPhase);

            //2. WRITE, 0x070018(PMC registers) followed by a read
            _128kHzNegPhase = new QIMsg();
            _128kHzNegPhase.msgType = MsgType.PMC_Write;
            _128kHzNegPhaseMsg = new QIMsgElement();
            _128kHzNegPhaseMsg.msgDecoded = MsgDecodedEnum.PMC_TrigBits;
            _128kHzNegPhaseMsg.ParamValue = 8;
            _128kHzNegPhase.iMsgElements.Add(_128kHzNegPhaseMsg);
            expectedMsglist.Add(_128kHzNegPhase);

            //3. WRITE, 0x07102e(MPP Enable registers)
            _128kHzNegPhase = new QIMsg();
            _128kHzNegPhase.msgType = MsgType.MPP_Enable;
            _128kHzNegPhaseMsg = new QIMsgElement();
            _128kHzNegPhaseMsg.msgDecoded = MsgDecodedEnum.MPP_EN_PacketBits;
            _128kHzNegPhaseMsg.ParamValue = 242;
            _128kHzNegPhase.iMsgElements.Add(_128kHzNegPhaseMsg);
            expectedMsglist.Add(_128kHzNegPhase);

            //3.1. WRITE, 0x07102e(MPP Enable registers)
            _128kHzNegPhase = new QIMsg();
            _128kHzNegPhase.msgType = MsgType.MPP_Enable;
            _128kHzNegPhaseMsg = new QIMsgElement();
            _128kHzNegPhaseMsg.msgDecoded = MsgDecodedEnum.MPP_EN_PacketBits;
            _128kHzNegPhaseMsg.ParamValue = 240;
            _128kHzNegPhase.iMsgElements.Add(_128kHzNegPhaseMsg);
            expectedMsglist.Add(_128kHzNegPhase);

            //4. WRITE, 0x07102e(MPP Enable registers), B[32:63] = 5
            _128kHzNegPhase = new QIMsg();
            _128kHzNegPhase.msgType = MsgType.MPP_Enable;
            _128kHzNegPhaseMsg = new QIMsgElement();
            _128kHzNegPhaseMsg.msgDecoded = MsgDecodedEnum.MPP_EN_PacketBits;
            _128kHzNegPhaseMsg.ParamValue = 5;
            _128kHzNegPhase.iMsgElements.Add(_128kHzNegPhaseMsg);
            expectedMsglist.Add(_128kHzNegPhase);

            //5. WRITE, 0x07102e(MPP Enable registers), B[32:63] = 0
            _128kHzNegPhase = new QIMsg();
            _128kHzNegPhase.msgType = MsgType.MPP_Enable;
            _128kHzNegPhaseMsg = new QIMsgElement();
            _128kHzNegPhaseMsg.msgDecoded = MsgDecodedEnum.MPP_EN_PacketBits;
            _128kHzNegPhaseMsg.ParamValue = 0;
            _128kHzNegPhase.iMsgElements.Add(_128kHzNegPhaseMsg);
            expectedMsglist.Add(_128kHzNegPhase);

        }
        /// <summary>
        /// Builds the 360 kHz template: PMC_Write entries with PMC_TrigBits 0, 3 and 4, interleaved
        /// with element-less PMC_Write_Register and PMC_Write_Register2 entries, then MPP_Enable
        /// entries with 4, 243 and 0. Only the two register writes are matched by type in index
        /// order. The others are matched by value anywhere in the phase.
        /// </summary>
        private void Get_360kHzNegPhasesequence(out  List<QIMsg> expectedMsglist)
        {
            QIMsg _128kHzNegPhase = new QIMsg();
            expectedMsglist = new List<QIMsg>();
            //1. WRITE, 0x070018 (PMC registers) followed by a read, B[12:13] = 0
            _128kHzNegPhase = new QIMsg();
            _128kHzNegPhase.msgType = MsgType.PMC_Write;
            QIMsgElement _128kHzNegPhaseMsg = new QIMsgElement();
            _128kHzNegPhaseMsg.msgDecoded = MsgDecodedEnum.PMC_TrigBits;
            _128kHzNegPhaseMsg.ParamValue = 0;
            _128kHzNegPhase.iMsgElements.Add(_128kHzNegPhaseMsg);
            expectedMsglist.Add(_128kHzNegPhase);

            //2. WRITE, 0x07101c, B[0:2] = 2).
            _128kHzNegPhase = new QIMsg();
            _128kHzNegPhase.msgType = MsgType.PMC_Write_Register;
            expectedMsglist.Add(_128kHzNegPhase);

            //3. WRITE, 0x070018 (PMC registers) followed by a read, B[12:13] = 3
            _128kHzNegPhase = new QIMsg();
            _128kHzNegPhase.msgType = MsgType.PMC_Write;
            _128kHzNegPhaseMsg = new QIMsgElement();
            _128kHzNegPhaseMsg.msgDecoded = MsgDecodedEnum.PMC_TrigBits;
            _128kHzNegPhaseMsg.ParamValue = 3;
            _128kHzNegPhase.iMsgElements.Add(_128kHzNegPhaseMsg);
            expectedMsglist.Add(_128kHzNegPhase);

            //4. WRITE, 0x07101c, B[0:2] = 3
            _128kHzNegPhase = new QIMsg();
            _128kHzNegPhase.msgType = MsgType.PMC_Write_Register2;
            expectedMsglist.Add(_128kHzNegPhase);

            //5. WRITE, 0x070018 (PMC registers) followed by a read
            _128kHzNegPhase = new QIMsg();
            _128kHzNegPhase.msgType = MsgType.PMC_Write;
            _128kHzNegPhaseMsg = new QIMsgElement();
            _128kHzNegPhaseMsg.msgDecoded = MsgDecodedEnum.PMC_TrigBits;
            _128kHzNegPhaseMsg.ParamValue = 4;
            _128kHzNegPhase.iMsgElements.Add(_128kHzNegPhaseMsg);
            expectedMsglist.Add(_128kHzNegPhase);

            //6. WRITE, 0x07102e(MPP Enable registers), B[32:63] = 4
            _128kHzNegPhase = new QIMsg();
            _128kHzNegPhase.msgType = MsgType.MPP_Enable;
            _128kHzNegPhaseMsg = new QIMsgElement();
            _128kHzNegPhaseMsg.msgDecoded = MsgDecodedEnum.MPP_EN_PacketBits;
            _128kHzNegPhaseMsg.ParamValue = 4;
            _128kHzNegPhase.iMsgElements.Add(_128kHzNegPhaseMsg);
            expectedMsglist.Add(_128kHzNegPhase);

            //6.1. WRITE, 0x07102e(MPP Enable registers), B[32:63] = 243
            _128kHzNegPhase = new QIMsg();
            _128kHzNegPhase.msgType = MsgType.MPP_Enable;
            _128kHzNegPhaseMsg = new QIMsgElement();
            _128kHzNegPhaseMsg.msgDecoded = MsgDecodedEnum.MPP_EN_PacketBits;
            _128kHzNegPhaseMsg.ParamValue = 243;
            _128kHzNegPhase.iMsgElements.Add(_128kHzNegPhaseMsg);
            expectedMsglist.Add(_128kHzNegPhase);

            //7. WRITE, 0x07102e(MPP Enable registers), B[32:63] = 0
            _128kHzNegPhase = new QIMsg();
            _128kHzNegPhase.msgType = MsgType.MPP_Enable;
            _128kHzNegPhaseMsg = new QIMsgElement();
            _128kHzNegPhaseMsg.msgDecoded = MsgDecodedEnum.MPP_EN_PacketBits;
            _128kHzNegPhaseMsg.ParamValue = 0;
            _128kHzNegPhase.iMsgElements.Add(_128kHzNegPhaseMsg);
            expectedMsglist.Add(_128kHzNegPhase);
        }

        /// <summary>
        /// Returns true when the observed phase fails the template or either list is empty. An
        /// entry with elements matches on its first element only: any observed message holding the
        /// same msgDecoded and ParamValue counts. An entry without elements needs a message of its
        /// msgType with iMsgInd above the last such match. Example: WRITE at 10, READ at 11 and
        /// MPP_GPP_Write at 12 give true, since READ needs an index above 12.
        /// </summary>
        private bool CompareExpectedMessageSequnceList(List<QIMsg> expectedSequence, List<QIMsg> observedSequence)
        {
            bool bresult = false;
            if (expectedSequence.Count > 0 && observedSequence.Count > 0)
            {
                // Starting at 0 means an element-less entry cannot match a message with iMsgInd 0.
                // Only element-less matches advance this value.
                int prevMsgInd = 0;
                for (int i = 0; i < expectedSequence.Count; i++)
                {
                    var expectedMsg = expectedSequence[i];
                    QIMsg maxOccuranceMsg = null;
                    QIMsgElement expectedMsgelement = null, actualMsgelement = null;
                    if (expectedSequence[i].iMsgElements.Count > 0)
                    {
                        expectedMsgelement = expectedSequence[i].iMsgElements[0];
                        var expectedMsgenum = expectedMsgelement.msgDecoded;

                        var expectedValue = expectedMsgelement.ParamValue;
                        foreach (var item in observedSequence)
                        {
                            actualMsgelement = item.iMsgElements.Find(x => x.msgDecoded == expectedMsgenum && x.ParamValue == expectedValue);
                            if (actualMsgelement != null)
                            {
                                break;
                            }
                        }
                        // A miss does not stop the loop. Later entries are still looked up, but
                        // none can set the result back to false.
                        if (actualMsgelement == null)
                            bresult = true;
                    }
                    else
                    {
                        maxOccuranceMsg = observedSequence.Find(x => x.msgType == expectedMsg.msgType && x.iMsgInd > prevMsgInd);
                        if (maxOccuranceMsg != null)
                        {
                            prevMsgInd = maxOccuranceMsg.iMsgInd;
                        }
                        else
                            bresult = true;
                    }
                }
            }
            else
                bresult = true;

            return bresult;
        }

        #endregion

        #region KVP

        /// <summary>
        /// Builds four operator prompts from position[0] (the RFO_ suffix), position[1] (spacer
        /// thickness in mm) and position[2] (radial offset in mm). Indexes 0 to 2 are read before
        /// any length check, so fewer than three entries throw.
        /// </summary>
        public string[] positionPOPUPForPrePower(string[] position)
        {
            string[] strerror = new string[] { $"Lower the FO holder\r\n", $" Insert RFO_{position[0]}(at Spacer thickness z= {position[1]}mm)\r\n ", $" Place the RFO_{position[0]} at a Radial Offset of RFO = {position[2]}mm (at PTx center) & wait for 10 seconds,then click OK\r\n  Note: Since RFO(1.5mm)\r\n", $"Please click OK, then place the TPR on the PTx" };
            // The third prompt is rewritten only when there are four or more entries. Any offset
            // text other than exactly "0.0" drops "(at PTx center)", so "0" counts as non-zero.
            // With three entries the centre wording stays.
            if (position.Length >= 4)
            {

                if (!position[2].Equals("0.0"))
                    strerror[2] = $" Place the RFO_{position[0]} at a Radial Offset of RFO = {position[2]}mm & wait for 10 seconds,then click OK\r\n  Note: Since RFO(1.5mm)\r\n";
            }
            return strerror;
        }
        /// <summary>
        /// Builds four prompts from positions[0] to positions[2] with no length check, so at least
        /// three entries are needed.
        /// </summary>
        public string[] RFOPositionPopupFor2_2PrePower(string[] positions)
        {
            string[] strerror = new string[] { $"Lower the FO holder\r\n", $" Insert RFO#MPP{positions[0]}(at Spacer thickness z= {positions[1]}mm)\r\n ", $"Place the RFO#MPP{positions[0]} (ensure initial temperature is at ambient) on the PTxDUT at a Radial Offset of RFO = {positions[2]}mm.\r\nPlease note both the RFO#MPP{positions[0]} and TPR will move in the same direction and are referenced to the center of the PTxDUT. \r\n  Note: Since RFO(1.5mm)\r\n", $"After placing the RFO#MPP{positions[0]}, click Ok and wait for a minimum of 10 seconds then place the TPR on the PTxDUT.\r\nNote: Do not apply the alignment check." };
            return strerror;
        }
        /// <summary>
        /// Builds five prompts in which the edge offset is fixed at 45 mm. Only positions[0] and
        /// positions[1] are read, so two entries suffice.
        /// </summary>
        public string[] RFOPositionPopupFor2_2InPower(string[] positions)
        {
            string[] strerror = new string[] { "Lower the FO holder\r\n",
                $" Insert RFO#MPP{positions[0]}(at Spacer thickness z= {positions[1]}mm)\r\n ", $"Place the RFO#MPP{positions[0]} at one edge (Radial Offset of RFO = 45mm) of the PTX DUT \r\n  Note: Since RFO(1.5mm)\r\n",
                $"Mate the RFO#MPP{positions[0]} to the TPR, ensuring that the RFO is centered with the TPR coil \r\n Note: Since RFO(1.5mm) \r\n",
                "Click Ok, then mate the PTxDUT to RFO#MPP" +positions[0]+" and the TPR"};
            return strerror;
        }
        /// <summary>
        /// Builds four prompts that insert the RFO 45 mm from centre and then move it to
        /// position[2] mm. Three entries are required.
        /// </summary>
        public string[] positionPOPUPForINPower(string[] position)
        {
            string[] strerror = new string[] { "1. Lower the FO holder\r\n", $"2. Insert RFO_{position[0]} at  45mm away from the center\r\n 3. Place a spacer thickness of z ={position[1]}mm onto RFO_{position[0]} and place the FO holder on PTx\r\n Note: Since RFO (1.5mm)\r\n ", $"Please click OK, then place the TPR on the PTx", $"Slowly move the inserted RFO_{position[0]} until the Radial Offset of RFO = {position[2]}mm (towards PTx center),then click OK" };
            // With four or more entries, an offset other than exactly "0.0" replaces the last
            // prompt with wording that lacks "(towards PTx center)".
            if (position.Length >= 4)
            {
                if (!position[2].Equals("0.0"))
                    strerror[3] = $"Slowly move the inserted RFO_{position[0]} until the Radial Offset of RFO = {position[2]}mm, then click OK\r\n ";
            }
            return strerror;
        }
        #endregion
        #region Common Methods
        /// <summary>
        /// Walks backward from iIndex - 1 to find the nearest earlier phase of expectedPhase,
        /// returning null at the first SSAPing met. Because the SSAPing test comes first, asking
        /// for SSAPing yields null. An iIndex of 0 or less returns null. An out-of-range index
        /// throws inside the try, the exception is swallowed, and the method returns null.
        /// </summary>
        public QIPhaseControl GetPreviousQIPhase(List<QIPhaseControl> qIPhases, Phase_Type expectedPhase, int iIndex = 0)
        {
            QIPhaseControl phase = null;
            try
            {
                for (var count = iIndex - 1; count >= 0; count--)
                {
                    if (qIPhases[count].PhaseType == Phase_Type.SSAPing)
                    {
                        return phase;
                    }
                    else if (qIPhases[count].PhaseType == expectedPhase)
                    {
                        phase = qIPhases[count];
                        break;
                    }

                }
            }
            catch (Exception)
            {
            }
            return phase;
        }
        /// <summary>
        /// Among phases of phase_Type, returns the one with the most messages; when type is given,
        /// only phases holding a message of that type count. Ties keep the earlier phase, and no
        /// candidate gives null. Example: phases with 4, 9 and 9 messages yield the first one with
        /// 9.
        /// </summary>
        public QIPhaseControl GetMaxPhaseMsgs(QIvalidationhelper qIvalidationhelper, Phase_Type phase_Type, MsgType type = MsgType.NONE)
        {
            QIPhaseControl qIPhase = null;

            List<QIPhaseControl> expecteddQIPhases = qIvalidationhelper.QIPhaseControl.FindAll(x => x.PhaseType == phase_Type);
            foreach (var item in expecteddQIPhases)
            {
                if (type != MsgType.NONE)
                {
                    if (item.qIMsgs.Find(x => x.msgType == type) != null)
                    {
                        if (qIPhase == null)
                            qIPhase = item;
                        if (item.qIMsgs.Count > qIPhase.qIMsgs.Count)
                            qIPhase = item;

                    }
                }
                else
                {
                    if (qIPhase == null)
                        qIPhase = item;
                    if (item.qIMsgs.Count > qIPhase.qIMsgs.Count)
                        qIPhase = item;
                }
            }
            return qIPhase;
        }
        #endregion
    }
}
