/*
 * Runs a retention-phase test in which the tester sends a configurable extended (ADC) packet built
 * from the Illegal_FSI payload, then grades how the base station reacts. ExecuteTestcase builds
 * the payload, clears and starts the tester, sets the packet spacing, prompts the operator and
 * stores the captured messages as one QIvalidationhelper. ValidateTest grades the first stored
 * helper in four sub results. It checks that an ADC packet appears in the retention phase and that
 * consecutive ADC packets are spaced correctly. It measures T_terminate from the last ADC packet
 * to the detach and checks that no SRQ/GP packet of decoded type 1 was sent. testCase must be
 * assigned before either method is called.
 */
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;
using System.Collections.Generic;
using System;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_008 : iTestCase
    {
        /// <summary>
        /// testCase is null until a caller assigns it, and every method below except AddStatusMsgs
        /// reads it.
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_008()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            var result = false;
            // The service is started and stopped on every call; only the payload, tester setup and
            // wait depend on m_IsSelected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                var payload = new List<byte>();
                // The payload is the encoded Illegal_FSI case followed by two 0x10 bytes, handed
                // to StartTestCase_V_1_3 as its last argument.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Illegal_FSI, -1);
                payload.Add(0x10);
                payload.Add(0x10);
                // The previous test case is cleared before this one starts, and the packet spacing
                // is set only after the start.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.StartTestCase_V_1_3(5, CoilType.COIL_PTX, SectionID.MULTIPLE_COIL_COMMAND, false, false, payload);
                // The spacing passed is 78 minus ADC_Pkt_length cast to int; for a length of 18
                // the call receives 60.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.ADC_Pkt_length);
                ObjComm.Pol_UserInteractions(TestAction.Take_Coil_Action, CoilType.COIL_TPR, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Adjust_Coil_Action, CoilType.COIL_PTX, true, true);

                // The wait uses the single ADC expectation from AddStatusMsgs, and one helper is
                // added per selected run.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                _qivalidation.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return result;
        }

        public bool ValidateTest()
        {
            var result = false;
            // Only the first helper is graded; with none stored the result is FAIL_NO_MSGS and a
            // rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_NO_MSGS);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            var result = false;
            try
            {
                var qiSubTest1Result = new QITestResult("TD_8_3_5 : Verify Auxiliary Data Control packet", 1);
                var qiSubTest2Result = new QITestResult("TD_8_3_5 : Measure T_terminate", 2);
                var qiSubTest3Result = new QITestResult("TD_8_3_5 : Verify SRQ/GP packet", 3);
                var qiSubTest4Result = new QITestResult("TD_8_3_5 : Verify timing of consecutive ADC packets", 4);

                // Everything hinges on the retention phase; without it only sub test 1 is
                // reported, as PARTIALLY_COMPLETE.
                var adcqiphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.RETENTION);
                if (adcqiphase != null)
                {
                    // The first ADC packet in the phase proves the packet was sent; its start time
                    // is mapped as both start and stop.
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(adcqiphase, MsgType.QI_CONFIGURABLE_EXTENDED, 1);
                    if (Illegal_pkt != null)
                    {
                        qiSubTest1Result.UpdateTestResult(TestResult.PASS);
                        qiSubTest1Result.UpdateTestDesc("Tester sent ADC packet at " + Illegal_pkt.dStartTime.FormatTime(Units.MILLI));

                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiSubTest1Result, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                        qITest.AddTest(qiSubTest1Result);

                        // Illegal_pkt is then replaced by the last ADC packet of the phase, so the
                        // later searches and T_terminate start from the final one, while sub test
                        // 4 is mapped to the first.
                        var adcmsgs = adcqiphase.qIMsgs.FindAll(x => x.msgType == MsgType.QI_CONFIGURABLE_EXTENDED);
                        if (adcmsgs.Count > 0)
                        {
                            Illegal_pkt = adcmsgs.Last();
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiSubTest4Result, adcmsgs.First().GlobalPktIndex, adcmsgs.First().dStartTime, adcmsgs.First().dStartTime);
                        }
                        else
                            Illegal_pkt = null;

                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(qiSubTest4Result, adcmsgs);
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(qiSubTest4Result, adcmsgs, 60, 20);

                        // Sub test 4 is added before sub test 2, so qITest lists them in the order
                        // 1, 4, 2, 3.
                        qITest.AddTest(qiSubTest4Result);

                        // A detach phase after the retention phase's index is required for any
                        // T_terminate measurement; without one, sub test 2 is marked FAIL.
                        var qiphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Detach, adcqiphase.index, 1);
                        if (qiphase != null)
                        {
                            // Both searches take the first matching message starting after the
                            // last ADC packet: a configurable packet among the decoded messages,
                            // and a tester status message among FWassersionMsgs.
                            var startcfgpkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.QI_CONFIGURABLE && x.dStartTime > Illegal_pkt.dStartTime);
                            var zeroascdata = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.QI_TESTER_STATUS && x.dStartTime > Illegal_pkt.dStartTime);

                            // When that tester status message exists, T_terminate is taken from
                            // the coil voltage; otherwise the configurable packet is used.
                            if (zeroascdata != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(qiSubTest2Result, zeroascdata, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                ObjComm.objhelper.GetT_terminate(qiSubTest2Result, startcfgpkt, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }

                            // The gap is the configurable packet's start minus the start of the
                            // BSUT end-of-status message before it. Nullable arithmetic makes the
                            // gap null when either is missing, and null never exceeds the limit,
                            // so the check is skipped. Example: 75 minus 10 gives 65, which
                            // exceeds 60 and marks sub test 2 PARTIALLY_COMPLETE.
                            var prevost = startcfgpkt == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.QI_END_OF_STATUS, MsgCategory.BSUT_MSG_CATEGORY, 0, startcfgpkt.iMsgInd);
                            double? startcfgtime = startcfgpkt?.dStartTime;
                            var prevosttime = prevost?.dStartTime;
                            var timebwstartcfgandost = startcfgtime - prevosttime;
                            // The limit is 60 in dStartTime units, matching the one-minute wording
                            // of the description below.
                            var fiftyseconds = 60;
                            if (timebwstartcfgandost > fiftyseconds)
                            {
                                qiSubTest2Result.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                qiSubTest2Result.UpdateTestResult(TestResult.PARTIALLY_COMPLETE);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qiSubTest2Result, startcfgpkt.GlobalPktIndex, startcfgpkt.dStartTime, prevost.dStartTime);
                            }
                            qITest.AddTest(qiSubTest2Result);
                        }
                        else
                        {
                            qiSubTest2Result.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                            qiSubTest2Result.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(qiSubTest2Result);
                        }
                    }
                    else
                    {
                        qiSubTest1Result.UpdateTestResult(TestResult.PARTIALLY_COMPLETE);
                        qiSubTest1Result.UpdateTestDesc("Tester unable to send Auxiliary Data Control packet ,Verify the setup and rerun");
                        qITest.AddTest(qiSubTest1Result);
                    }
                    // Sub test 3 runs whenever the retention phase exists, even without an ADC
                    // packet, and searches all decoded messages, not just that phase, for the
                    // first additional-test packet whose type decodes to 1.
                    var fod_Qfmsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.ADDITIONAL_TESTCASES);
                    QIMsg firstcontrolerrormsg = null;
                    foreach (var ele in fod_Qfmsgs)
                    {
                        var FOD_Qfval = ObjComm.objhelper.GetQIdecodedElement(ele.iMsgElements, MsgDecodedEnum.TYPE_OF_ADDITIONAL_TEST);
                        if (FOD_Qfval.DecodedVal == 1)
                        {
                            firstcontrolerrormsg = ele;
                            qiSubTest3Result.UpdateTestDesc("Tester sent SRQ/gp data packet at " + firstcontrolerrormsg.dStartTime.FormatTime(Units.MILLI));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiSubTest3Result, firstcontrolerrormsg.GlobalPktIndex, firstcontrolerrormsg.dStartTime, firstcontrolerrormsg.dStartTime);
                            break;
                        }
                    }
                    // The grading is inverted: finding that SRQ/GP packet gives
                    // PARTIALLY_COMPLETE, while its absence passes with the note that the ADC
                    // packet replaced it.
                    if (firstcontrolerrormsg != null)
                        qiSubTest3Result.UpdateTestResult(TestResult.PARTIALLY_COMPLETE);
                    else
                    {
                        qiSubTest3Result.UpdateTestResult(TestResult.PASS);
                        qiSubTest3Result.UpdateTestDesc("SRQ/GP packet is replaced with ADC packet");
                    }
                    qITest.AddTest(qiSubTest3Result);
                }
                else
                {
                    qiSubTest1Result.UpdateTestResult(TestResult.PARTIALLY_COMPLETE);
                    qiSubTest1Result.UpdateTestDesc("Tester unable to send Auxiliary Data Control packet ,Verify the setup and rerun");
                    qITest.AddTest(qiSubTest1Result);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id; sub results added before the failure
                // stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CriticalError, testCase.TestId.ToString() + "--> ValidateTest()" + ex.ToString());
            }
            return result;
        }
        /// <summary>
        /// Lists one expected packet, an ADC configurable extended message numbered 1, with its
        /// received and not-received texts; the count given to StatusMessage is 1 to match.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageelements = new List<StatusMessageElement>();

            var se = new StatusMessageElement(MsgType.QI_CONFIGURABLE_EXTENDED, false, 1, MsgDecodedEnum.Type);
            se.strReceivedExpData = "Tester sent ADC data packet.";
            se.strNotreceivedExpData = "Tester yet to send ADC data packet, please adjust the coil!";
            statusMessageelements.Add(se);

            return new StatusMessage(statusMessageelements, 1);
        }
    }
}
