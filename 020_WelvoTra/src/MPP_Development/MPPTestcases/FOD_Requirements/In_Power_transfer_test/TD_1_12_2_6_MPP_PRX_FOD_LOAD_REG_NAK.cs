/*
 * Runs the power transfer phase of TestId_6, in which the tester answers PLA packets with NAK to
 * simulate foreign object detection, and grades the response as five subtests. The subtests check
 * that control stabilises at the start, that PLA intervals stay within 300 ms, and that PRECT does
 * not rise between PLA packets. The last two check stabilisation after power ramp-down, then an
 * ATN, renegotiate and ACK sequence followed by stable control. ValidateSubtest walks the captured
 * messages with a start index that advances past each event it finds, so every event must come
 * after the previous one. The constructor sets static MPP_Helper flags that stay in effect after
 * this test case.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.MPP_Development.MPPTestcases.FOD_Requirements.In_Power_transfer_test
{
    
    public class TD_1_12_2_6_MPP_PRX_FOD_LOAD_REG_NAK : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Set from the captured test parameters during ValidateSubtest.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_1_12_2_6_MPP_PRX_FOD_LOAD_REG_NAK()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = false;
            // enableFWAssertion is static and stays true for later code reading MPP_Helper. Unlike
            // the digital ping case, no phase sequence is registered here.
            MPP_Helper.enableFWAssertion = true;
        }

        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                var coilType = CoilType.TPT_MPP1;
                // The wait scales with the number of selected test cases.
                int durationInSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                ObjComm.startTestCase_MPP((int)MPP_TestCase_TPT.TestId_6, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.power_transfer_phase, true, 0);
                ObjComm.waitforvalidMsgs(10, durationInSec, ObjComm.iFWmsupdateCount);
                // Only this first captured helper is read by ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_Normal, coilType));
            }
            // Runs whether or not the test was selected, pairing Start_Service.
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }
        public bool ValidateTest()
        {
            bool retVal = false;
            //Validation for subtest
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated. The subtests are rolled into
                // TestResultObject by UpdateMainTestRes in ValidateSubtest's finally block.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                //Update test result 
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return retVal;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            // itest2 serves as the first subtest, checking initial control stabilisation and both
            // frequency assertions.
            var itest2 = new QITestResult("Verify control stabilises", 2);
            var itest3 = new QITestResult("Verify PLA packet interval during NAK reply", 2);
            var itest4 = new QITestResult("Verify PRx responds to NAK by reducing its PRECT ", 3);
            var itest5 = new QITestResult("Verify control stabilized after power ramp down", 4);
            var itest6 = new QITestResult("Verify control stability after an ACK to PLA packet", 5);
            try
            {
                int StInd = 0;//Packet start index
                int SpInd = QiPktData.tcParams.TestStopInd;//Packet end index
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                bool IsSuccess = false;
                // The 128 kHz assertion moves StInd by ref before the 360 kHz check, so the 360
                // kHz assertion must come after it. A failure returns early, and finally still
                // reports all five subtests.
                IsSuccess = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest2, _128kHzAssertion, ref StInd, "128kHz");
                if (!IsSuccess)
                {
                    return retVal;
                }
                IsSuccess = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest2, _360kHzAssertion, ref StInd, "360kHz");
                if (!IsSuccess)
                {
                    return retVal;
                }
                // Advances StInd to where control stabilised. When this returns false, subtests 3
                // to 6 are reported as they were created.
                bool val = VerifyControlStabilizes(QiPktData.allmgs, itest2, ref StInd, SpInd);
                if (val)
                {
                    // The Force_Response_Change assertion marks where the tester begins its NAK
                    // replies, and every later search starts from it.
                    var ValidForceSignalAssertion = ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(QiPktData.allmgs, MsgType.Force_Response_Change, StInd, SpInd);
                    if (ValidForceSignalAssertion != null)
                    {
                        StInd = ValidForceSignalAssertion.iMsgInd;
                        itest3.UpdateTestDesc("TPT initiated fake FO detection by sending NAK reply from PLA packet.");
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, ValidForceSignalAssertion, "Received Force response change assertion at " + StaticHelpers.FormatTime(ValidForceSignalAssertion.dStartTime));
                        List<QIMsg> PLAPktWithNACK;
                        // Returns the Precovery assertion, taken here as the power ramp-down, and
                        // outputs the PLA packets seen before it. The PRECT check reuses that same
                        // list.
                        var ValPowerRampDwn = VerifyPLAInterval(itest3, QiPktData, StInd, SpInd, out PLAPktWithNACK);
                        VerifyPRECTReduce(PLAPktWithNACK, itest4);

                        if (ValPowerRampDwn != null)
                        {
                            itest5.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest5, ValPowerRampDwn, "Control stabilises after power ramp down at at " + StaticHelpers.FormatTime(ValPowerRampDwn.dStartTime));

                            StInd = ValPowerRampDwn.iMsgInd;
                            // Looks for the first received Control_Error message after the
                            // ramp-down, which the result text reports as an ATN packet.
                            var Valreneg_RCVD = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Control_Error, StInd, SpInd, false, MsgCategory.RX);
                            if (Valreneg_RCVD != null)
                            {
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest6, Valreneg_RCVD, "Received ATN packet at " + StaticHelpers.FormatTime(Valreneg_RCVD.dStartTime));
                                StInd = Valreneg_RCVD.iMsgInd;
                                // Looks for a transmitted CC message after it, which the result
                                // text reports as the renegotiate packet.
                                var Valack_sent = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.CC, StInd, SpInd, false, MsgCategory.TX);
                                if (Valack_sent != null)
                                {
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest6, Valack_sent, "Received renegotiate packet at " + StaticHelpers.FormatTime(Valack_sent.dStartTime));
                                    StInd = Valack_sent.iMsgInd;

                                    // The returned index is not used, because this is the last
                                    // step.
                                    ValControlStabilizesAferACKRec(QiPktData, itest6, StInd, SpInd);

                                }
                                else
                                {
                                    itest6.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    itest6.UpdateTestDesc("[INC]:TPT failed to re-negotiate 50% of the negotiated power to the PRx");
                                }
                            }
                            else
                            {
                                itest6.UpdateTestResult(TestResult.INCONCLUSIVE);
                                itest6.UpdateTestDesc("[INC]:PTx failed to send ATN after power ramp down");
                            }
                        }
                        else
                        {
                            itest5.UpdateTestResult(TestResult.FAIL);
                            itest5.UpdateTestDesc("[FAIL]:System failed to stabilize after power ramp down");

                        }
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest3.UpdateTestDesc("[INC]:TPT failed to initiate fake FO detection by sending NAK reply from PLA packet.");
                        itest3.UpdateTestDesc("[INC]:Couldn't capture Force response change assertion.");
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the method name and not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                         MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                //Update main testcase result
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest2, itest3, itest4, itest5, itest6 });
            }
            return retVal;
        }
        private int ValControlStabilizesAferACKRec(QIvalidationhelper QiPktData, QITestResult itest4, int StInd, int SpInd)
        {
            // This search uses qIMsgs with no SpInd limit, so the first received CE_ACK anywhere
            // after StInd is taken.
            var ack_rcvd = QiPktData.qIMsgs.Find(x => x.iMsgInd > StInd && x.msgType == MsgType.CE_ACK && x.msgCategory == MsgCategory.RX);
            if (ack_rcvd != null)
            {
                StInd = ack_rcvd.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, ack_rcvd, "Received ACK reply at " + StaticHelpers.FormatTime(ack_rcvd.dStartTime));
                // Control stability is checked on allmgs, starting from the ACK index.
                int RetInd = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(StInd, QiPktData.allmgs, itest4, out var XCESt1Msg, SpInd, -1, true);
            }
            else
            {
                itest4.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest4.UpdateTestDesc("[INC]:TPT failed to send ACK after renegotiation is done");
            }
            // Returns the ACK index when an ACK was found, and the incoming StInd otherwise.
            return StInd;
        }

        private AssersionMsg VerifyPLAInterval(QITestResult itest2, QIvalidationhelper qiPktData, int stInd, int SpInd, out List<QIMsg> PLAPktWithNACK)
        {
            // The PLA window ends at the Precovery assertion when it exists, at the HW_Prentdet
            // assertion when only that exists, and at SpInd otherwise.
            int spIndToVerPLAInterval = SpInd;
            PLAPktWithNACK = null;
            var forcefo = ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(qiPktData.allmgs, MsgType.Precovery, stInd, SpInd);
            if (forcefo != null)
            {
                spIndToVerPLAInterval = forcefo.iMsgInd;
            }
            else
            {
                var hwPrentDetAssert = ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(qiPktData.allmgs, MsgType.HW_Prentdet, stInd, SpInd);
                if (hwPrentDetAssert != null)
                {
                    spIndToVerPLAInterval = hwPrentDetAssert.iMsgInd;
                }
            }


            // Keeps the PLA_WTXO messages strictly inside the window. These are the PLA packets
            // that received NAK replies.
            var receivedNegratiationPkt = qiPktData.qIMsgs.FindAll(x => x.iMsgInd > stInd && x.iMsgInd < spIndToVerPLAInterval && x.msgType == MsgType.PLA_WTXO);
            PLAPktWithNACK = receivedNegratiationPkt;
            // At least two packets are needed to form one interval.
            if (receivedNegratiationPkt != null && receivedNegratiationPkt.Count > 1)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, receivedNegratiationPkt[0].GlobalPktIndex,
                    receivedNegratiationPkt.FirstOrDefault().dStartTime, receivedNegratiationPkt.LastOrDefault().dStartTime);
                var spec_val = 300;
                int nRatecnt = 0;
                for (int i = 0; i < receivedNegratiationPkt.Count - 1; i++)
                {
                    var curPkt = receivedNegratiationPkt[i];
                    var nextPkt = receivedNegratiationPkt[i + 1];
                    // The start-time difference is multiplied by 1000 and compared with the 300
                    // limit. For example, packets at 0.25 and 0.50 give 250, which counts as
                    // within the limit.
                    var negInterval = (nextPkt.dStartTime - curPkt.dStartTime) * 1000;
                    if (negInterval <= spec_val)
                    {
                        nRatecnt++;
                    }
                }
                // At least half of the intervals must be within the limit. Five packets give 4
                // intervals and need 2, while four packets give 3 intervals, need 1.5, and
                // therefore effectively need 2.
                if (nRatecnt >= (((receivedNegratiationPkt.Count - 1.0) / 2.0)))
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    itest2.UpdateTestDesc("PLA packet(0x58) satisfies interval tpla_fast ≤ 300ms for 50% of PLA intervals");
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc("[FAIL]:PLA packet (0x58) interval did not satisfies tpla_fast ≤ 300ms for 50% of PLA intervals");
                }

            }
            else
            {
                itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest2.UpdateTestDesc("[INC]:PRx failed to send at least two PLA packets");
            }
            // Only the Precovery assertion is returned. When the window ended at HW_Prentdet
            // instead, null comes back and the caller marks the ramp-down subtest Fail.
            return forcefo;
        }
        private void VerifyPRECTReduce(List<QIMsg> lstPLAPkt, QITestResult itest3)
        {
            // Fewer than two PLA packets, or a null list, gives Inconclusive.
            if (lstPLAPkt != null && lstPLAPkt.Count > 1)
            {
                bool Res = true;
                bool anyDecoded = false;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, lstPLAPkt[0].GlobalPktIndex,
                    lstPLAPkt.FirstOrDefault().dStartTime, lstPLAPkt.LastOrDefault().dStartTime);
                for (int i = 0; i < lstPLAPkt.Count - 1; i++)
                {
                    var curPkt = lstPLAPkt[i];
                    var nextPkt = lstPLAPkt[i + 1];

                    var curPrectObj = ObjComm.obj_MPPhelper.GetQIdecodedElement(curPkt.iMsgElements, MsgDecodedEnum.PRECT);
                    var nextPrectObj = ObjComm.obj_MPPhelper.GetQIdecodedElement(nextPkt.iMsgElements, MsgDecodedEnum.PRECT);
                    int errorpercent = 2;
                    if (curPrectObj != null && nextPrectObj != null)
                    {
                        anyDecoded = true;
                        // A pair passes when the next PRECT is at most 2% above the current one.
                        // With a current value of 10 W, errorval is 0.2, so 10.2 W passes and 10.3
                        // W fails.
                        double errorval = ((curPrectObj.DecodedVal * errorpercent) / 100.00);
                        if (nextPrectObj.DecodedVal <= (curPrectObj.DecodedVal + errorval) || nextPrectObj.DecodedVal <= (curPrectObj.DecodedVal - errorval))
                        {
                            continue;
                        }
                        else
                        {
                            // One failing pair keeps Res false for the whole list, and each
                            // failing pair appends its own description.
                            Res = false;
                            itest3.UpdateTestDesc("[FAIL]:Measured PRECT" + string.Format(":{0}W at {1}", curPrectObj.DecodedVal, StaticHelpers.FormatTime(curPkt.dStartTime))
                                + string.Format(" and PRCET:{0}W at", nextPrectObj.DecodedVal) + " " + StaticHelpers.FormatTime(nextPkt.dStartTime));
                        }

                    }
                    else
                    {
                        // An undecodable pair marks the subtest Inconclusive, but when any pair
                        // could be decoded, the verdict after the loop still sets Pass or Fail.
                        itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest3.UpdateTestDesc("[INC]:Couldn't decode PRECT value");
                    }
                }
                // When no pair could be decoded, neither branch runs, and the Inconclusive set
                // inside the loop stands.
                if (Res && anyDecoded)
                {
                    itest3.UpdateTestResult(TestResult.PASS);
                    itest3.UpdateTestDesc("PRx responds to NAK by reducing its PRECT until an ACK reply is received");
                }
                else if (!Res)
                {
                    itest3.UpdateTestResult(TestResult.FAIL);
                    itest3.UpdateTestDesc("[FAIL]:PRx failed to reduce its PRECT value");
                }

            }
            else
            {
                itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest3.UpdateTestDesc("[INC]:PRx failed to send at least two PLA packets");
            }
        }
        private bool VerifyControlStabilizes(List<iMsg> allmgs, QITestResult itest1, ref int StInd, int SpInd)
        {
            bool retVal = false;

            // Looks for an Extended_Control_Error packet in the window, checking its XCE_StopBit
            // element against 0, and reports the outcome through res.
            var qiMsg = ObjComm.obj_MPPhelper.ValidatePacket(allmgs, MsgType.Extended_Control_Error, MsgDecodedEnum.XCE_StopBit , 0, itest1, StInd, SpInd, out bool res);
            if (res)
            {
                StInd = qiMsg.iMsgInd;
                // The Est message must follow that packet for the power transfer phase to count as
                // entered.
                var Valest_entered = ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.Est, StInd, SpInd);
                if (Valest_entered != null)
                {
                    StInd = Valest_entered.iMsgInd;
                    itest1.UpdateTestDesc("System enterted power transfer phase");
                    // A return of -1 means control did not stabilise, so retVal stays false and
                    // StInd stays at the Est message.
                    int RetInd = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(StInd, allmgs, itest1, out var XCESt1Msg, SpInd, -1, true);
                    if (RetInd != -1)
                    {
                        StInd = RetInd;
                        retVal = true;
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest1.UpdateTestDesc("[INC]:System failed to entert power transfer phase. Couldn't capture XCE packet");
                }
            }
            // Returns true only when all three steps succeed, with StInd moved by ref to the index
            // where control stabilised.
            return retVal;

        }
    }
}
