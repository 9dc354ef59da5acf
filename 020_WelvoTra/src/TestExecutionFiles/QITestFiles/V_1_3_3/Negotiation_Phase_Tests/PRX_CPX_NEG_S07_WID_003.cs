/*
 * Runs one negotiation-phase test on a TPT and then checks the logged packets for WPID handling.
 * ExecuteTestcase drives the run and stores the captured messages as a QIvalidationhelper in
 * qIvalidationhelpers. ValidateTest later takes only the first entry and passes it to
 * ValidateSubtest, so ExecuteTestcase must have run first. ValidateSubtest narrows the negotiation
 * phase to the packets up to the first SRQ/en. It then records sub-results on the result object
 * for the CAP response bit and, when WPID packets exist, for their ACKs and CRCs; otherwise it
 * records one failure for their absence. IntToHexArray supplies the byte form of a segment for the
 * checksum.
 */
using AppFrameWork;
using JSONMapperEngine;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    public class PRX_CPX_NEG_S07_WID_003 : TCExecutionAbstract
    {
        /// <summary>
        /// Sets the negotiation-phase check flag on ModuleHelperTPT.testSpecificPhaseCheck as soon
        /// as the test object is built, before any run.
        /// </summary>
        public PRX_CPX_NEG_S07_WID_003()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        public override bool ExecuteTestcase()
        {
            bool res = false;

            // Capture starts before the selection check and Stop_Service runs in both branches, so
            // an unselected test still opens and closes the service but adds no validation helper.
            ObjComm.Start_Service(testCase.TestId, null, false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts in the negotiation section using the START2NEG transition, with 1 and
                // coil A11 as the remaining arguments.
                ObjComm.startTestCase_V201(SectionID_V201.Negotiation_Phase, (byte)(StateTransTypes.START2NEG), 1, CoilType.Coil_A11);

                // Blocks until messages arrive or the five-minute timing parameter runs out; the
                // status message passed in carries no elements.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // This is the only place that fills qIvalidationhelpers, and ValidateTest treats
                // an empty list as a failed capture.
                qIvalidationhelpers.Add(
                                  new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                                  ComplianceSubtestEnum.NA,
                                  testCase.TestResultObject.TestCoilType));

            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            // res is never changed, so the method returns false; the outcome is kept on
            // testCase.TestResultObject.
            return res;
        }

        public override bool ValidateTest()
        {
            bool res = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // The bool from ValidateSubtest is ignored because it writes sub-results
                    // straight into the result object; the next line re-applies whatever overall
                    // result the object holds after those additions.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {

                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);

                    return res;
                }
            }
            catch (Exception exp)
            {
                // Exceptions are only logged with the method name, so the result stays as it was
                // set before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Manual, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, exp));
            }

            return res;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool res = false;
            // All four sub-results are built up front. Test_WPID_DataPkt reaches testobj only when
            // no WPID or WPST packet is logged, and the Ack and CRC results are added only when at
            // least one of them is.
            QITestResult Test_WPID_Bit = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify WPID bit in CAP data packet", 0);
            QITestResult Test_WPID_DataPkt = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify WPID data packet in logged sequence", 1);
            QITestResult Test_WPID_Ack = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Respond with ACK for all WPID data packets", 2);
            QITestResult Test_WPID_CRC = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Respond with ACK for all WPID data packets", 3);
            try
            {
                var NegPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase);

                if (NegPhase != null)
                {
                    // Finds the first SRQ/en whose selected state decodes to 0 and keeps the
                    // packets that start no later than it; with no such packet the whole
                    // negotiation phase is used. For example, with SRQ/en at 4.2, a packet
                    // starting at 4.2 is kept and one starting at 4.3 is dropped.
                    var SRQ_En = NegPhase.qIMsgs.Find(x => x.msgType == MsgType.PRU_SRQRPD_SRQ_en && x.iMsgElements.GetMsgElement(MsgDecodedEnum.PRU_SPQRPD_State_Selected).DecodedVal == 0);
                    var NegPacketsUpToSLPREQ = SRQ_En != null ? NegPhase.qIMsgs.FindAll(x => x.dStartTime <= SRQ_En.dStartTime) : NegPhase.qIMsgs;

                    if (NegPacketsUpToSLPREQ.Count > 0)
                    {
                        // Only a GRQ/CAP whose packet type field decodes to 0x31 counts, and the
                        // first match is used.
                        var CAP = NegPacketsUpToSLPREQ.Find(x => x.msgType == MsgType.PRX_GRQ_CAP && x.iMsgElements.GetMsgElement(MsgDecodedEnum.PRX_PacketType).DecodedVal == 0x31);
                        if (CAP != null)
                        {
                            // The reply is searched for in the same trimmed list that is passed to
                            // GetQImessageResponse.
                            var cap_res = ObjComm.objhelper.GetQImessageResponse(NegPacketsUpToSLPREQ, CAP);
                            if (cap_res != null)
                            {
                                if (cap_res.msgType == MsgType.PTx_CAP_25w)
                                {
                                    // The bit is read from the PTX_power_Source element; a decoded
                                    // 1 passes and any other value fails.
                                    var wpid_supp_bit = cap_res.iMsgElements.GetMsgElement(MsgDecodedEnum.PTX_power_Source);

                                    if (wpid_supp_bit.DecodedVal == 1)
                                        Test_WPID_Bit.UpdateTestResult(TestResult.PASS);
                                    else
                                        Test_WPID_Bit.UpdateTestResult(TestResult.FAIL);

                                    ObjComm.objhelper.UpdateTestResultswithMapping(Test_WPID_Bit, cap_res, "WPID bit set to 0x01 in CAP data packet");
                                    testobj.AddTest(Test_WPID_Bit, true);
                                }
                                else
                                {
                                    // Any reply type other than PTx_CAP_25w fails the check, and
                                    // the description names the reply type.
                                    Test_WPID_Bit.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(Test_WPID_Bit, cap_res, $"TPT responded with {cap_res.msgType.GetEnumDescription()} for GRQ/CAP data packet");
                                    testobj.AddTest(Test_WPID_Bit, true);
                                }
                            }
                            else
                            {
                                Test_WPID_Bit.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(Test_WPID_Bit, CAP, "CAP data packet was not found");
                                testobj.AddTest(Test_WPID_Bit, true);
                            }
                        }
                        else
                        {
                            Test_WPID_Bit.UpdateTestResult(TestResult.FAIL);
                            Test_WPID_Bit.UpdateTestDesc("TPT failed to log GRQ/CAP packet", -1);
                            // With no CAP, the failure is mapped over the span from the first kept
                            // packet's start to the last kept packet's stop.
                            ObjComm.objhelper.UpdateTestResultswithMapping(Test_WPID_Bit, NegPacketsUpToSLPREQ.First().GlobalPktIndex, NegPacketsUpToSLPREQ.First().dStartTime, NegPacketsUpToSLPREQ.Last().dStopTime, "");
                            testobj.AddTest(Test_WPID_Bit, true);
                        }

                        var WPID_DataPkts = NegPacketsUpToSLPREQ.FindAll(y => y.msgType == MsgType.PRX_WPID_150);


                        var WPID_DataStats = NegPacketsUpToSLPREQ.FindAll(y => y.msgType == MsgType.PRU_WPST_150);
                        // WPID and WPST packets are checked together, and either kind alone is
                        // enough to enter this branch.
                        if (WPID_DataPkts.Count > 0 || WPID_DataStats.Count > 0)
                        {
                            // The list holds all WPID packets followed by all WPST packets rather
                            // than a time-merged order, so First and Last come from that
                            // concatenation.
                            List<QIMsg> WPID_msgs = WPID_DataPkts.Concat(WPID_DataStats).ToList();
                            ObjComm.objhelper.UpdateTestResultswithMapping(Test_WPID_Ack, WPID_msgs.First().GlobalPktIndex, WPID_msgs.First().dStartTime, WPID_msgs.Last().dStopTime, "");

                            foreach (var wpid in WPID_msgs)
                            {
                                // Once a packet fails the ACK check, later packets skip it, so the
                                // first failure's mapping and description are the ones kept. Until
                                // then, PASS is set again for each good reply.
                                if (Test_WPID_Ack.TestResult != TestResult.FAIL)
                                {
                                    var resp = ObjComm.objhelper.GetQImessageResponse(NegPacketsUpToSLPREQ, wpid);
                                    if (resp != null)
                                    {
                                        if (resp.msgType == MsgType.PRU_ACK)
                                        {
                                            Test_WPID_Ack.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            Test_WPID_Ack.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.objhelper.UpdateTestResultswithMapping(Test_WPID_Ack, resp, $"TPT responded with {resp.msgType.GetEnumDescription()} for WPID packet");
                                        }
                                    }
                                    else
                                    {
                                        Test_WPID_Ack.UpdateTestResult(TestResult.FAIL);
                                        Test_WPID_Ack.UpdateTestDesc($"TPT didn't respond for WPID data packet at logged at {StaticHelpers.FormatTime(wpid.dStartTime, Units.MILLI)}", -1);
                                    }

                                }
                                // The CRC check runs for each packet whatever the ACK outcome,
                                // reading the segment and CRC elements by their WPID element IDs.
                                var WPID_wpidSegVal = wpid.iMsgElements.GetMsgElement(MsgDecodedEnum.PRX_WPID_01_WPID_150);
                                var WPID_wpidCrc = wpid.iMsgElements.GetMsgElement(MsgDecodedEnum.PRX_WPID_12_crc_150);
                                // The segment value is cast to int and turned into big-endian
                                // bytes, and ComputeChecksum is then called with 0x1021 and
                                // 0x1D0F.
                                Byte[] ByteArray = IntToHexArray((int)WPID_wpidSegVal.DecodedVal);
                                var calcCRC = ObjComm.objhelper.ComputeChecksum(ByteArray, 0x1021, 0x1D0F);

                                if (WPID_wpidCrc.DecodedVal == calcCRC)
                                {
                                    Test_WPID_CRC.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    Test_WPID_CRC.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(Test_WPID_CRC, wpid, "CRC in WPID data packet is not consistent with the WPID Segment");
                                    // break leaves the whole loop, so packets after a CRC mismatch
                                    // get neither their ACK nor their CRC checked.
                                    break;
                                }
                            }
                            // On PASS the mapping set before the loop is replaced by one that ends
                            // at the last packet's start time rather than its stop time.
                            if (Test_WPID_Ack.TestResult == TestResult.PASS)
                            {
                                ModuleHelperTPT.Map_TestResult_Index_Timing(Test_WPID_Ack, WPID_msgs.First().GlobalPktIndex, WPID_msgs.First().dStartTime, WPID_msgs.Last().dStartTime);
                                Test_WPID_Ack.UpdateTestDesc("TPT responded with ACK response for all WPID data packets", -1);
                            }
                            testobj.AddTest(Test_WPID_Ack, true);
                            if (Test_WPID_CRC.TestResult == TestResult.PASS)
                            {
                                ModuleHelperTPT.Map_TestResult_Index_Timing(Test_WPID_CRC, WPID_msgs.First().GlobalPktIndex, WPID_msgs.First().dStartTime, WPID_msgs.Last().dStartTime);
                                Test_WPID_CRC.UpdateTestDesc("CRC in all logged WPID data packet is consistent with the WPID Segment", -1);
                            }
                            testobj.AddTest(Test_WPID_CRC, true);
                        }
                        else
                        {
                            Test_WPID_DataPkt.UpdateTestResult(TestResult.FAIL);
                            Test_WPID_DataPkt.UpdateTestDesc("TPT failed to log WPID data packets", -1);
                            ObjComm.objhelper.UpdateTestResultswithMapping(Test_WPID_DataPkt, NegPacketsUpToSLPREQ.First().GlobalPktIndex, NegPacketsUpToSLPREQ.First().dStartTime, NegPacketsUpToSLPREQ.Last().dStopTime, "");
                            testobj.AddTest(Test_WPID_DataPkt, true);
                        }
                    }
                    else
                    {
                        // Reached only when no SRQ/en is found and the negotiation phase is empty;
                        // a found SRQ/en always keeps at least itself in the list.
                        testobj.UpdateTestDesc("TPT failed to log data packets between the CFG and SRQ/en data packet", -1);
                        testobj.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    // A null result from GetMaxPhaseMsgs is reported as the PRx never entering
                    // negotiation.
                    testobj.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun", -1);
                    testobj.UpdateTestResult(TestResult.FAIL);
                }

            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Manual, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, exp));
            }

            return res;
        }

        /// <summary>
        /// Returns a test-case-level status message with an empty element list for
        /// waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            return new StatusMessage(statusMessageElements, MessageHierarchy.TestCase_Level);
        }

        /// <summary>
        /// Works on the uppercase hex text of the number and pads an odd-length string with a
        /// leading zero so every byte takes two digits. For 0, "0" becomes "00" and yields the
        /// single byte 0x00; -1 formats as "FFFFFFFF" and yields four 0xFF bytes.
        /// </summary>
        private static byte[] IntToHexArray(int number)
        {
            //converts integer to byte [],e.g. 530 to new byte[2]{0x02,0x12}
            string hexstring = number.ToString("X");

            if ((hexstring.Length % 2) != 0)
            {
                hexstring = "0" + hexstring;
            }

            byte[] arr = new byte[hexstring.Length / 2];
            for (int i = 0; i < hexstring.Length; i += 2)
            {
                arr[i / 2] = Convert.ToByte(hexstring.Substring(i, 2), 16);
            }

            return arr;
        }

        #region KEEP THESE EMPTY
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// ValidateTest never calls this override, which returns true; it calls the lowercase-t
        /// ValidateSubtest above.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;

        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
        #endregion
    }
}
