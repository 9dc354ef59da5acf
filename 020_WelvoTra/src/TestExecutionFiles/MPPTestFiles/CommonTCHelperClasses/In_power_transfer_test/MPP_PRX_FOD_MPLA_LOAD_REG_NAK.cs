/*
 * Checks a captured wireless power transfer trace for a test in which the tester answers the
 * receiver's PLA-type packets with NAK and then with ACK. ValidateSubTest moves a message-index
 * cursor (StInd) forward through the capture, bounded by the test's stop index. It checks the 128
 * kHz and 360 kHz reference assertions, entry into power transfer and stable control. It then
 * finds the force-response-change assertion, checks how often the requiredMsgType packets are sent
 * and whether their decoded Prect falls, and finally looks for ATN, Renegotiate and an ACKed
 * packet followed by stable control. UpdateRequiredFields must set PLA_ShortName and
 * requiredMsgType before validation, because every packet filter and most result texts use them.
 */
using AppFrameWork;
using CalibLibrary;
using TelroTra;
using DorvoNor;
using WelriNo;
using QiDataResultsModel;
using PacketModuleLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.In_power_transfer_test
{
    /// <summary>
    /// Fills five sub-step results from one captured message group and merges them into the test
    /// case's main result.
    /// </summary>
    public class MPP_PRX_FOD_MPLA_LOAD_REG_NAK : TCExecutionAbstract
    {
        #region private properties
        /// <summary>
        /// Reference assertion for 128 kHz
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        /// <summary>
        /// Reference assertion for 360 kHz
        /// </summary>
        private AssersionMsg _360kHzAssertion = null;
        #endregion
        #region public properties
        /// <summary>
        /// PLA packet message
        /// </summary>
        public string PLA_ShortName = string.Empty;
        /// <summary>
        /// Message type that the searches treat as the PLA packet. It keeps the enum's default
        /// value until UpdateRequiredFields sets it.
        /// </summary>
        public MsgType requiredMsgType = default(MsgType);
        #endregion
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Execution function
        /// </summary>
        /// <returns>true or false</returns>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            return retVal;
        }
        /// <summary>
        /// Pre validation check
        /// </summary>
        /// <returns>true</returns>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Only the first entry in qIvalidationhelpers is checked. An empty list marks the whole
        /// test INCOMPLETE and asks for a rerun.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the result that ValidateSubTest wrote into the shared result object back
                // through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retVal;
        }
        /// <summary>
        /// The five sub-results are merged into testobj in the finally block, even after an early
        /// return or an exception. Steps that are never reached keep whatever state their
        /// constructor gave them.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retFlag = false;

            #region "TestResults"
            #region Variables
            QITestResult itest1 = new QITestResult("Verify control stabilizes", 2);
            QITestResult itest2 = new QITestResult("Verify " + PLA_ShortName + " packet interval during NAK reply", 2);
            QITestResult itest3 = new QITestResult("Verify PRx responds to NAK by reducing its Prect ", 3);
            QITestResult itest4 = new QITestResult("Verify control stabilized after power ramp down", 4);
            QITestResult itest5 = new QITestResult("Verify control stability after an ACK to " + PLA_ShortName + " packet", 5);

            // The merge in the finally block uses this list, so its order is the order of the
            // sub-steps.
            var tlist = new List<QITestResult>()
            {   itest1,itest2,itest3,itest4,itest5
            };
            #endregion
            #region Validation
            try
            {
                #region validataion steps
                // StInd starts at the first message and is moved to each matched message, so each
                // search starts after the one before it. SpInd is the upper bound for every
                // search.
                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                bool retValStatus = false;
                // Both reference assertions must be present. If either one is missing, the method
                // returns at once, and only the merge in the finally block still runs. StInd is
                // passed by ref, so the helper can move the cursor forward.
                if ((retValStatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz", true)) != true)
                    return retFlag;

                if ((retValStatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz", true)) != true)
                    return retFlag;
                //verify control stabilises
                bool tmp = VerifyControlStabilizes(QiPktData.allmgs, itest1, ref StInd, SpInd);
                // Runs whatever the stabilization result is, using the cursor as
                // VerifyControlStabilizes left it.
                PrectInitialCheck(QiPktData, itest1, StInd);
                // When control never stabilizes, sub-steps 2 to 5 are left as they were built.
                if (tmp)
                {
                    AssersionMsg asrnmnt = ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(QiPktData.allmgs, MsgType.Assertion_FORCE_RESPONSE_CHANGE, StInd, SpInd, false, true);
                    if (asrnmnt != null)
                    {
                        // Later searches for the NAK'd packets begin at the force-response-change
                        // assertion.
                        StInd = asrnmnt.iMsgInd;
                        itest2.UpdateTestDesc("TPT initiated fake FO detection by sending NAK reply from " + PLA_ShortName + " packet", -1);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, asrnmnt, string.Format("Received Force response change assertion at {0} s", asrnmnt.dStartTime));
                        // Returns the FOBLOCK assertion, or null, and hands out the packets it
                        // checked. The same list drives the Prect check.
                        var aft1 = VerifyPLAInterval(itest2, QiPktData, StInd, SpInd, out var PLAPktWithNACK);
                        // Runs even when the interval step failed or was INCOMPLETE, because it
                        // does its own packet-count check.
                        VerifyPRECTReduce(PLAPktWithNACK, itest3);
                        var nextAST = aft1;
                        // Step 4 passes only when the FOBLOCK assertion was found. If only the
                        // FO_ERROR_MGMT assertion exists, aft1 is null and step 4 fails.
                        if (nextAST != null)
                        {
                            itest4.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, nextAST, string.Format("Control stabilizes after power ramp down at {0} s", nextAST.dStartTime));
                            StInd = nextAST.iMsgInd;
                            // Looks for ATN among the decoded PTx packets after the FOBLOCK
                            // assertion.
                            var atnMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage
                            (QiPktData.allmgs, MsgType.ATN, StInd, SpInd, false, MsgCategory.Decoded_PTX_Packet);
                            if (atnMsg != null)
                            {
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest5, atnMsg, string.Format("Received ATN packet at {0} s", atnMsg.dStartTime));
                                StInd = atnMsg.iMsgInd;
                                // The Renegotiate packet must come from the PRx and must follow
                                // the ATN.
                                var negPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Renegotiate, StInd, SpInd, false, MsgCategory.Decoded_PRX_Packet);
                                if (negPkt != null)
                                {
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest5, negPkt, string.Format("Received renegotiate packet at {0} s", negPkt.dStartTime));
                                    StInd = negPkt.iMsgInd;
                                    // The returned index is not used, because no search follows.
                                    ValControlStabilizesAferACKRec(QiPktData, itest5, StInd, SpInd);
                                }
                                else
                                {
                                    itest5.UpdateTestResult(TestResult.INCOMPLETE);
                                    itest5.UpdateTestDesc("[INC]:TPT failed to re-negotiate 50% of the negotiated power to the PRx", -1);
                                }
                            }
                            else
                            {
                                itest5.UpdateTestResult(TestResult.INCOMPLETE);
                                itest5.UpdateTestDesc("[INC]:PTx failed to send ATN after power ramp down", -1);
                            }

                        }
                        else
                        {
                            itest4.UpdateTestResult(TestResult.FAIL);
                            itest4.UpdateTestDesc("[FAIL]:System failed to stabilize after power ramp down", -1);
                        }
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.INCOMPLETE);
                        itest2.UpdateTestDesc("[INC]:TPT failed to initiate fake FO detection by sending NAK reply from " + PLA_ShortName + " packet.", -1);
                        itest2.UpdateTestDesc("[INC]:Couldn't capture Force response change assertion.", -1);
                    }
                }
                #endregion


            }
            catch (Exception ex)
            {
                // A thrown exception is only logged. The sub-results stay as far as they got, and
                // the finally block still merges them.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, tlist);
            }
            return retFlag;

            #endregion
            #endregion            
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }


        #region Helper functions

        /// <summary>
        /// Must run before ValidateTest, because requiredMsgType filters every packet search and
        /// PLA_ShortName appears in the result texts.
        /// </summary>
        public void UpdateRequiredFields(string plaShortName, MsgType reqMsgType)
        {
            this.PLA_ShortName = plaShortName;
            this.requiredMsgType = reqMsgType;
        }

        /// <summary>
        /// The caller passes sub-step 5 as itest4. Candidates are decoded PRx packets of
        /// requiredMsgType strictly between StInd and SpInd.
        /// </summary>
        private int ValControlStabilizesAferACKRec(QIvalidationhelper QiPktData, QITestResult itest4, int StInd, int SpInd)
        {
            var searchList = QiPktData.qIMsgs.FindAll(x => x.msgType == requiredMsgType
            && x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgCategory == MsgCategory.Decoded_PRX_Packet);

            QIMsg ackRply = null;
            foreach (var itm in searchList)
            {
                // Takes the first candidate whose response is RPP_ACK and skips earlier candidates
                // that got any other reply, such as NAK.
                var temp = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, itm);
                if (temp != null && temp.msgType == MsgType.RPP_ACK)
                {
                    ackRply = temp;
                    break;
                }
            }

            if (ackRply != null)
            {
                // Stabilization is checked only from the ACK onward.
                StInd = ackRply.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, ackRply, string.Format("Received ACK reply for {0} packet at {1} s", PLA_ShortName, ackRply.dStartTime));
                // The returned index is discarded. The helper writes its verdict into the result
                // object it is given.
                var followingPkts = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(StInd, QiPktData.allmgs, itest4, out AssersionMsg dummyOut, SpInd);
            }
            else
            {
                itest4.UpdateTestResult(TestResult.INCOMPLETE);
                itest4.UpdateTestDesc("[INC]:TPT failed to send ACK after renegotiation is done", -1);
            }
            // Returns the ACK's index when an ACK was found, and otherwise the StInd that was
            // passed in.
            return StInd;
        }

        /// <summary>
        /// The packets checked run from stInd up to the first FOBLOCK assertion, or else the first
        /// FO_ERROR_MGMT assertion, or else SpInd.
        /// </summary>
        private AssersionMsg VerifyPLAInterval(QITestResult itest2, QIvalidationhelper qiPktData, int stInd, int SpInd, out List<QIMsg> PLAPktWithNACK)
        {
            int spIndToVerPLAInterval = SpInd;
            PLAPktWithNACK = null;

            //Check at what instance control went to err-mgmt
            //Next time stamp of involked packet must be less than 300 ms
            AssersionMsg fODAssrt = ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(qiPktData.allmgs, MsgType.Assertion_FOBLOCK, stInd, SpInd, false, true);
            // A FOBLOCK assertion takes precedence. The FO_ERROR_MGMT search runs only when
            // FOBLOCK is missing.
            if (fODAssrt != null)
            {
                spIndToVerPLAInterval = fODAssrt.iMsgInd;
            }
            else
            {
                AssersionMsg fOD_ErrMgmt = ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(qiPktData.allmgs, MsgType.Assertion_FO_ERROR_MGMT, stInd, SpInd, false, true);
                if (fOD_ErrMgmt != null)
                {
                    spIndToVerPLAInterval = fOD_ErrMgmt.iMsgInd;
                }
            }

            // Filters only by type and index, not by message category. Both window ends are
            // exclusive.
            var pktsWithNACK = qiPktData.qIMsgs.FindAll(x => x.iMsgInd > stInd && x.iMsgInd < spIndToVerPLAInterval
                && x.msgType == requiredMsgType);

            // The list is passed out even when it holds fewer than two packets, so
            // VerifyPRECTReduce can report that case on its own.
            PLAPktWithNACK = pktsWithNACK;
            if (pktsWithNACK != null && pktsWithNACK.Count > 1)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, pktsWithNACK[0].GlobalPktIndex, pktsWithNACK.FirstOrDefault().dStartTime, pktsWithNACK.LastOrDefault().dStartTime);

                int matchedIntervalCnt = 0;
                for (int i = 0; i < pktsWithNACK.Count - 1; i++)
                {
                    var curPkt = pktsWithNACK[i];
                    var nxtpkt = pktsWithNACK[i + 1];

                    // Start times are in seconds, and multiplying by 1000 gives milliseconds. For
                    // example, 1.20 s and 1.45 s give 250 ms, which counts as a match.
                    var timediff = (nxtpkt.dStartTime - curPkt.dStartTime) * 1000;

                    if (timediff <= 300)
                    {
                        matchedIntervalCnt++;
                    }
                }
                // At least half of the gaps must match. With 5 packets there are 4 gaps, so 2 or
                // more must match. With 4 packets there are 3 gaps, the limit is 1.5, and 2 must
                // match.
                if (matchedIntervalCnt >= ((pktsWithNACK.Count - 1) / 2d))
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    itest2.UpdateTestDesc(PLA_ShortName + " packet (0x58) satisfies interval tpla_fast ≤ 300 ms for 50% of " + PLA_ShortName + " intervals", -1);
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc("[FAIL]:" + PLA_ShortName + " packet (0x58) interval did not satisfies tpla_fast ≤ 300 ms for 50% of " + PLA_ShortName + " intervals", -1);
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.INCOMPLETE);
                itest2.UpdateTestDesc("[INC]:PRx failed to send at least two " + PLA_ShortName + " packets", -1);
            }
            // Only the FOBLOCK assertion is returned. A window closed by FO_ERROR_MGMT still gives
            // null.
            return fODAssrt;
        }

        /// <summary>
        /// Compares each neighbouring pair of packets and fails when a later decoded value rises by
        /// more than 0.1 over the one before it.
        /// </summary>
        private void VerifyPRECTReduce(List<QIMsg> lstPLAPkt, QITestResult itest3)
        {
            //verify prect continously decreases

            if (lstPLAPkt != null && lstPLAPkt.Count > 1)
            {
                bool verVal = true;
                bool anyDecoded = false;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, lstPLAPkt[0].GlobalPktIndex, lstPLAPkt.FirstOrDefault().dStartTime, lstPLAPkt.LastOrDefault().dStartTime);
                for (int i = 0; i < lstPLAPkt.Count - 1; i++)
                {
                    var pkt1 = lstPLAPkt[i];
                    var pkt2 = lstPLAPkt[i + 1];

                    // The decoded element PLA_DECODE_Vrect is the value that the result texts
                    // report as Prect.
                    var pLAPkt11 = ObjComm.obj_MPPhelper.GetQIdecodedElement(pkt1.iMsgElements, MsgDecodedEnum.PLA_DECODE_Vrect);
                    var pLAPkt2 = ObjComm.obj_MPPhelper.GetQIdecodedElement(pkt2.iMsgElements, MsgDecodedEnum.PLA_DECODE_Vrect);

                    if (pLAPkt11 != null && pLAPkt2 != null)
                    {
                        anyDecoded = true;
                        var prectdiff = pLAPkt2.DecodedVal - pLAPkt11.DecodedVal;

                        // A small rise is tolerated. For example, 5.00 followed by 5.08 gives 0.08
                        // and is accepted, while 5.00 followed by 5.20 gives 0.20 and fails that
                        // pair.
                        if (prectdiff <= 0.1)
                        {
                        }
                        else
                        {
                            // Each failing pair adds its own description line, and the loop
                            // carries on so that every such pair is reported.
                            verVal = false;
                            itest3.UpdateTestDesc("[FAIL]:Measured Prect" + string.Format(":{0} W at {1} s", pLAPkt11.DecodedVal, pkt1.dStartTime) +
                            string.Format(" and Prect:{0} W at", pLAPkt2.DecodedVal) + string.Format(" {0} s", pkt2.dStartTime));
                        }
                    }
                    else
                    {
                        // An undecodable pair marks the step INCOMPLETE, but when any pair could be
                        // decoded, a PASS or FAIL set after the loop replaces it. The result then
                        // rests only on the pairs that could be decoded.
                        itest3.UpdateTestResult(TestResult.INCOMPLETE);
                        itest3.UpdateTestDesc("[INC]:Couldn't decode Prect value", -1);
                    }
                }
                // When no pair could be decoded, neither branch runs and the INCOMPLETE set in the
                // loop stays.
                if (verVal && anyDecoded)
                {
                    itest3.UpdateTestResult(TestResult.PASS);
                    itest3.UpdateTestDesc("PRx responds to NAK by reducing its Prect until an ACK reply is received", -1);
                }
                else if (!verVal)
                {
                    itest3.UpdateTestResult(TestResult.FAIL);
                    itest3.UpdateTestDesc("[FAIL]:PRx failed to reduce its Prect value", -1);
                }
            }
            else
            {
                itest3.UpdateTestResult(TestResult.INCOMPLETE);
                itest3.UpdateTestDesc("[INC]:PRx failed to send at least two " + PLA_ShortName + " packets", -1);
            }
        }

        /// <summary>
        /// Requires an Extended_Identification packet, then an Extended_Control_Error packet after
        /// it, then stable control. StInd is advanced at each stage, so the caller continues after
        /// the point where control stabilized.
        /// </summary>
        private bool VerifyControlStabilizes(List<iMsg> allmgs, QITestResult itest1, ref int StInd, int SpInd)
        {
            bool retFlag = false;
            var verifyXIDpkt = ObjComm.obj_MPPhelper.ValidatePacket(allmgs, MsgType.Extended_Identification, MsgDecodedEnum.NONE, 0, itest1, StInd, SpInd, out var statVal, "", false, MsgCategory.PTX_FK_PKT_RECEIVED);
            // If the packet check fails, the method returns false without writing a result here.
            // Any result for itest1 comes from ValidatePacket.
            if (statVal)
            {
                StInd = verifyXIDpkt.iMsgInd;
                //Verify XCE:Extended Identification packet

                var verifyXCEpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.Extended_Control_Error, StInd, SpInd, false, MsgCategory.PTX_FK_PKT_RECEIVED);
                if (verifyXCEpkt != null)
                {
                    StInd = verifyXCEpkt.iMsgInd;
                    itest1.UpdateTestDesc("System enterted power transfer phase", -1);

                    //Verify control stabilization
                    var followingPkts = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(StInd, allmgs, itest1, out AssersionMsg AstnMsg1, SpInd);
                    // A return of -1 from the stabilization helper means control did not
                    // stabilize, and StInd then stays at the XCE packet.
                    if (followingPkts != -1)
                    {
                        StInd = followingPkts;
                        retFlag = true;
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCOMPLETE);
                    itest1.UpdateTestDesc("[INC]:System failed to entert power transfer phase. Couldn't capture XCE packet", -1);
                }
            }
            return retFlag;
        }

        /// <summary>
        /// Records the mean decoded Prect of the requiredMsgType packets that
        /// VerifyPktCntWithMsgType collects from StInd onward. It adds nothing when that helper
        /// reports failure.
        /// </summary>
        private void PrectInitialCheck(QIvalidationhelper allmgs, QITestResult itest1, int StInd)
        {
            var retFlag = ObjComm.obj_MPPhelper_2_2.VerifyPktCntWithMsgType(itest1, allmgs.qIMsgs, out List<QIMsg> prectPkts, requiredMsgType, StInd, -1, 10);

            if (retFlag)
            {
                // Each collected packet's PLA_DECODE_Vrect element gives one value, and the values
                // are averaged.
                var prectList = prectPkts.Select(x => x.iMsgElements.Find(y => y.msgDecoded == MsgDecodedEnum.PLA_DECODE_Vrect).DecodedVal).ToList();
                var avg = prectList.Average();

                itest1.UpdateTestDesc("Recorded Prect_initial: " + AppFrameWork.UnitFormatter.FormatValue(avg, Measurement_Unit.mW) +
                    " at [" + AppFrameWork.UnitFormatter.FormatValue(prectPkts.First().dStartTime, Measurement_Unit.ms) + " to " +
                    AppFrameWork.UnitFormatter.FormatValue(prectPkts.Last().dStopTime, Measurement_Unit.ms) + "]");

                // Maps sub-step 1 to the span from the first collected packet's start to the last
                // one's stop.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, prectPkts.First().GlobalPktIndex, prectPkts.First().dStartTime, prectPkts.Last().dStopTime);
            }
        }
        #endregion


    }
}
