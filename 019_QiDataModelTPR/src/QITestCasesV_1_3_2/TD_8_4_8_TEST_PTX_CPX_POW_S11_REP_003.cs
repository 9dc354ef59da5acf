/*
 * Drives one tester scenario and then grades the captured traffic. ExecuteTestcase opens a service
 * session, loops a ping and starts the scenario with two extra property bytes (5 and 25). It asks
 * the operator to remove and re-place the device, waits for the messages listed by AddStatusMsgs,
 * then stores the captured messages as one QIvalidationhelper. ValidateTest must run after
 * ExecuteTestcase: it reads only the first stored helper and appends up to six numbered
 * sub-results to the test's result object. It follows one of two paths, depending on whether a
 * negotiation phase with received packets was captured.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Exposes the comm config, the test details and the captured validation data through
    /// properties, so callers can set or replace them between runs.
    /// </summary>
    class TD_8_4_8_TEST_PTX_CPX_POW_S11_REP_003 : iTestCase

    {

        #region Variables

        /// <summary>
        /// Shared tester connection used for every service, user-interaction and decoding call in
        /// both execution and validation.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Starts empty and gets one entry per selected run of ExecuteTestcase. ValidateTest treats
        /// an empty list as "nothing captured".
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion  Variables

        #region Properties

        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #endregion Properties

        #region Constructors
        public TD_8_4_8_TEST_PTX_CPX_POW_S11_REP_003()
        {
            // The comm config comes from GetTesterCommCfgObject rather than being built here, so
            // every test case created this way works through the object that call returns.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion Constructors

        //SC: Setup::PTxCPx::04-06-01-04-00-01-19::TD.8.4.8 CPx_Power_S11_Rep
        #region TD_8_4_8 : Implementation of TD_8_4_8

        public bool ExecuteTestcase()

        {
            bool bresult = false;

            // Start_Service and Stop_Service bracket the whole run, so the session is closed even
            // when the test is not selected and nothing is captured.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // When the test is not selected, no helper is added, and a later ValidateTest marks
            // the result Invalid.
            if (testCase.TestResultObject.m_IsSelected)
            {
               
                List<byte> list_Prop = new List<byte>();
                // The scenario's base property bytes come from the enum decoder. The two bytes
                // appended next are the same values ValidateTest later expects in the SRQ/rep
                // packet's FOD_Param1_Value (5) and SRP_fop_end (25).
                list_Prop = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_4_8_TEST_PTX_CPX_POW_S11_REP_003, -1);
                list_Prop.Add(5);
                list_Prop.Add(25);
                List<QiPacket> PingList = new List<QiPacket>();
                // A single ping packet with payload byte 12 and no preamble. The validation and
                // the status list both look for a Neg value of 12.
                QiPacket pingPacket = new QiPacket(5d, 0, 2, 0, false, false);
                pingPacket.payload = new List<byte> { 12 };
                pingPacket.PreambleCount = 0;
                PingList.Add(pingPacket);
                // The previous test case is cleared before the ping loop starts, so stale packets
                // from an earlier run don't feed into this capture.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, AppFrameWork.ModeFieldValues.NormalOperation, PingList);

                ObjComm.StartTestCase_V_1_3(8, CoilType.Definition, SectionID.BSL_Test_Cases, true, false, list_Prop, false, -1, true, 0, false, false, -1);
                // The removal has to come before the placement. The capture is meant to see the
                // device being placed again under the Definition coil.
                ObjComm.Pol_UserInteractions(TestAction.RemoveDUT, CoilType.Default, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PlaceDUT, CoilType.Definition, true, true, false);
                // Blocks until the status elements from AddStatusMsgs are seen or the wait gives
                // up. Whatever messages exist at that point are captured next.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
               
                // The captured messages are stored with no compliance subtest and the Definition
                // coil. ValidateTest reads this entry by index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Definition));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bresult;
        }

        /// <summary>
        /// Entry point used after execution. It delegates to the overload with the test's own
        /// result object and the first captured helper, or marks the test Invalid with a setup hint
        /// if nothing was captured.
        /// </summary>
        public bool ValidateTest()

        {
            bool brest = false;
            if (qIvalidationhelpers.Count > 0)
            {
                brest = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's current TestResult back into UpdateTestResult once
                // the sub-results have been added by the overload.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return brest;
        }

        /// <summary>
        /// Builds six sub-results and adds to qITest only those that its branch reaches. An
        /// exception inside is logged with the test id, and the sub-results added before it stay in
        /// qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bresult = false;
            try
            {
                #region TestResultObjects
                QITestResult TSTrep_rx_01 = new QITestResult("TD_8_4_8 : Verify EPT packet", 1);
                QITestResult TSTrep_rx_02 = new QITestResult("TD_8_4_8 : Verify SRQ/rep packet", 2);
                QITestResult TSTrep_rx_03 = new QITestResult("TD_8_4_8 : Verify response of SRQ/rep packet", 3);
                QITestResult TSTrep_rx_04 = new QITestResult("TD_8_4_8 : Verify SRQ/en packet", 4);
                QITestResult TSTrep_rx_05 = new QITestResult("TD_8_4_8 : Verify EPT/rep packet", 5);
                QITestResult TSTrep_rx_06 = new QITestResult("TD_8_4_8 : Measure T_nextping", 6);

                // In the two EPP_TRx_P2 app modes the same six steps are reported under TD_8_4_9
                // labels. Step numbers and checks stay the same.
                if (QIHelper.QIAppmode == QIAppMode.EPP_TRx_P2 || QIHelper.QIAppmode == QIAppMode.EPP_TRx_P2_3A_Demo)
                {
                    TSTrep_rx_01 = new QITestResult("TD_8_4_9 : Verify EPT packet", 1);
                    TSTrep_rx_02 = new QITestResult("TD_8_4_9 : Verify SRQ/rep packet", 2);
                    TSTrep_rx_03 = new QITestResult("TD_8_4_9 : Verify response of SRQ/rep packet", 3);
                    TSTrep_rx_04 = new QITestResult("TD_8_4_9 : Verify SRQ/en packet", 4);
                    TSTrep_rx_05 = new QITestResult("TD_8_4_9 : Verify EPT/rep packet", 5);
                    TSTrep_rx_06 = new QITestResult("TD_8_4_9 : Measure T_nextping", 6);
                }

                #endregion

                #region 8.4.8.4.1 -> 8.4.8.4.6
                // The main path depends on finding a Negotiation_phase with received packets.
                // Without one, the else branch searches the calibration phases for an SRQ/rep
                // answered by an ErrChk-category message instead.
                var objNeg = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.RecPkts);
                if (objNeg != null)
                {
                    TSTrep_rx_01.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(TSTrep_rx_01);
                    var objrep = ObjComm.objhelper.GetExpectedPacketfromPhase(objNeg, MsgType.ErrChk, 1);
                    // Later packet searches (SRQ/rep, SRQ/en, response) are limited to the
                    // Calibration_Phase that the helper returns relative to the negotiation
                    // phase's index.
                    var objcalreq = ObjComm.objhelper.GetPreviousQIPhase
                       (qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, objNeg.index);
                    if (objcalreq != null)
                    {
                        QIMsg objVD1024Packet = null;
                        QIMsg objsrppkt = null;
                        QIMsg objSrqen = null;
                        QIMsg objRsppkt = null;
                        objVD1024Packet = ObjComm.objhelper.GetExpectedQIMessage(objcalreq.qIMsgs, MsgType.SendPkts,
                         MsgDecodedEnum.FOD_Param1_Value, 2);
                        // The SRQ/rep check only runs when the calibration phase holds a sent
                        // packet whose FOD_Param1_Value is 2. Otherwise step 2 fails with "unable
                        // to send".
                        if (objVD1024Packet != null)
                        {
                            // The last sent packet with FOD_Param1_Value 5 is taken, so if SRQ/rep
                            // was repeated, the latest one is graded.
                            objsrppkt = ObjComm.objhelper.GetExpectedLastQIMessage(objcalreq.qIMsgs, MsgType.SendPkts, MsgDecodedEnum.FOD_Param1_Value, 5, -1);

                            if (objsrppkt != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TSTrep_rx_02, objsrppkt.GlobalPktIndex, objsrppkt.dStartTime, objsrppkt.dStartTime);
                                var objsrqRepVal = ObjComm.objhelper.GetQIdecodedElement(objsrppkt.iMsgElements, MsgDecodedEnum.FOD_Param1_Value);
                                var objsrqRepEndNegValue = ObjComm.objhelper.GetQIdecodedElement(objsrppkt.iMsgElements, MsgDecodedEnum.SRP_fop_end);
                                // Both decoded elements must be present and match the bytes
                                // appended in ExecuteTestcase. For example, FOD_Param1_Value 5
                                // with SRP_fop_end 24 fails.
                                if (objsrqRepVal != null && objsrqRepVal.DecodedVal == 5 && objsrqRepEndNegValue != null && objsrqRepEndNegValue.DecodedVal == 25)
                                {
                                    TSTrep_rx_02.UpdateTestResult(TestResult.PASS);
                                    TSTrep_rx_02.UpdateTestDesc("Tester sent SRQ/rep data packet request is " + objsrqRepVal.ParamValue.ToString() + " with re-ping value " + objsrqRepEndNegValue.ParamValue.ToString()
                                        + " at " + StaticHelpers.FormatTime(objsrppkt.dStartTime, Units.MilliSec));
                                }
                                else
                                {
                                    TSTrep_rx_02.UpdateTestResult(TestResult.FAIL);
                                }
                                qITest.AddTest(TSTrep_rx_02);

                                // The response is searched in the full capture, not just the
                                // calibration phase. An ACK passes, any other response type is
                                // only Info, and no response at all fails.
                                objRsppkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, objsrppkt, MsgDecodedEnum.COMMUNICATION);
                                if (objRsppkt != null)
                                {
                                    if (objRsppkt.msgType == MsgType.ACK)
                                        TSTrep_rx_03.UpdateTestResult(TestResult.PASS);
                                    else
                                        TSTrep_rx_03.UpdateTestResult(TestResult.Info);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TSTrep_rx_03, objRsppkt.GlobalPktIndex, objRsppkt.dStartTime, objRsppkt.dStartTime);
                                    TSTrep_rx_03.UpdateTestDesc("Response generated for SRQ/rep is " + objRsppkt.msgType.ToString());
                                }
                                else
                                {
                                    TSTrep_rx_03.UpdateTestResult(TestResult.FAIL);
                                    TSTrep_rx_03.UpdateTestDesc("No response is observed for SRQ/rep data packet");
                                }
                                qITest.AddTest(TSTrep_rx_03);
                            }
                            else
                            {
                                TSTrep_rx_02.UpdateTestResult(TestResult.FAIL);
                                TSTrep_rx_02.UpdateTestDesc("Tester failed to send SRQ/rep packet.");
                                qITest.AddTest(TSTrep_rx_02);
                            }
                        }
                        else
                        {
                            TSTrep_rx_02.UpdateTestResult(TestResult.FAIL);
                            TSTrep_rx_02.UpdateTestDesc("Tester unable to send SRQ/rep packet.");
                            qITest.AddTest(TSTrep_rx_02);
                        }

                        // SRQ/en is found independently of the SRQ/rep result, as a sent packet
                        // whose VD_1024 element decodes to 2. Step 4 is therefore reported even
                        // when step 2 failed.
                        objSrqen = ObjComm.objhelper.GetExpectedQIMessage(objcalreq.qIMsgs, MsgType.SendPkts, MsgDecodedEnum.VD_1024, 2);
                        if (objSrqen != null)
                        {
                            TSTrep_rx_04.UpdateTestResult(TestResult.PASS);
                            TSTrep_rx_04.UpdateTestDesc("Tester sent SRQ/en data packet ,observed at " + StaticHelpers.FormatTime(objSrqen.dStartTime, Units.MilliSec));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TSTrep_rx_04, objSrqen.GlobalPktIndex, objSrqen.dStartTime, objSrqen.dStartTime);
                        }
                        else
                        {
                            TSTrep_rx_04.UpdateTestResult(TestResult.FAIL);
                            TSTrep_rx_04.UpdateTestDesc("Tester unable to send SRQ/en packet with end negotiation value as 2.");
                        }
                        qITest.AddTest(TSTrep_rx_04);
                        // The first received packet of the negotiation phase is treated as the EPT
                        // packet. Steps 5 and 6 are reported only when it exists.
                        QIMsg EPT = ObjComm.objhelper.GetExpectedPacketfromPhase(objNeg, MsgType.RecPkts, 1);
                        if (EPT != null)
                        {
                            var decodedNego = ObjComm.objhelper.GetQIdecodedElement(EPT.iMsgElements, MsgDecodedEnum.Neg);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TSTrep_rx_05, EPT.GlobalPktIndex, EPT.dStartTime, EPT.dStartTime);
                            // Step 5 first passes on a Neg element value of 12. It is then updated
                            // again by the timing check and the consecutive-packet checks below.
                            if (decodedNego != null && decodedNego.ParamValue == 12)
                            {
                                TSTrep_rx_05.UpdateTestResult(TestResult.PASS);
                                TSTrep_rx_05.UpdateTestDesc("Tester sent EPT/rep data packet at " + StaticHelpers.FormatTime(EPT.dStartTime, Units.MilliSec));
                            }
                            else
                            {
                                TSTrep_rx_05.UpdateTestResult(TestResult.FAIL);
                                TSTrep_rx_05.UpdateTestDesc("Tester unable to send EPT/rep data packet at " + StaticHelpers.FormatTime(EPT.dStartTime, Units.MilliSec));
                            }

                            // The timing reference is the first ErrChk message in the
                            // Power_transfer_Phase that the helper returns relative to the
                            // negotiation phase's index.
                            QIPhaseControl qIPhaseCal = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, objNeg.index);
                            objrep = qIPhaseCal.qIMsgs.Find(x => x.msgType == MsgType.ErrChk);
                            // Both bounds are strict, matching the "[5 ± 3]Sec" text. For example,
                            // with the ErrChk at 10.0 and EPT at 14.5, the difference is 4.5 and
                            // passes. With EPT at 18.0, the difference is exactly 8 and fails.
                            if (EPT.dStartTime < objrep.dStartTime + 8d && EPT.dStartTime > objrep.dStartTime + 2d)
                                TSTrep_rx_05.UpdateTestResult(TestResult.PASS);
                            else
                                TSTrep_rx_05.UpdateTestResult(TestResult.FAIL);
                            var eptTimeDiff = EPT.dStartTime - objrep.dStartTime;
                            TSTrep_rx_05.UpdateTestDesc("Tester sent EPT/rep packet at " + StaticHelpers.FormatTime(EPT.dStartTime, Units.MilliSec) + " and " + StaticHelpers.FormatTime(eptTimeDiff, Units.MilliSec)
                                + " after first CE data packet, Limit is [5 ± 3]Sec");

                            // The window of power-phase traffic runs from the phase's first
                            // message up to the first later Ping. Without such a Ping it stops at
                            // the last captured message.
                            QIMsg stopMsg = qIvalidationhelper.qIMsgs.Find(x => x.dStartTime > qIPhaseCal.qIMsgs.First().dStartTime && x.msgType == MsgType.Ping);
                            if (stopMsg == null)
                            {
                                stopMsg = qIvalidationhelper.qIMsgs.Last();
                            }
                            // The upper bound is strict, so when stopMsg falls back to the last
                            // captured message, that message is excluded from the window.
                            var objpowerMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhaseCal.qIMsgs.First().dStartTime && x.dStartTime < stopMsg?.dStartTime);
                            // From here on, EPT means the last received packet in the window
                            // rather than the negotiation-phase packet. It becomes null if the
                            // window holds none, which skips step 6's measurement.
                            var objeptpackets = objpowerMsgs.FindAll(x => x.msgType == MsgType.RecPkts);
                            if (objeptpackets.Count > 0)
                                EPT = objeptpackets.Last();
                            else
                                EPT = null;
                            ObjComm.objhelper.UpdateConsecutivePacketsDescription(TSTrep_rx_05, objeptpackets);
                            // The consecutive received packets in the window are checked with 5000
                            // and 3000, the same 5 and 3 figures as the limit text scaled by 1000.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(TSTrep_rx_05, objeptpackets, 5000d, 3000d);
                            qITest.AddTest(TSTrep_rx_05);

                            double msgTypeTimeDiffInSec = 0d;
                            // The helper looks for the next valid ping after the latest EPT
                            // packet's stop time. If none is found, step 6 fails with "could not
                            // attach".
                            var objpingtimes = EPT != null ? ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, EPT.dStopTime) : null;
                            if (objpingtimes != null)
                            {
                                var objPreviousping = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Ping && x.dStartTime > EPT.dStartTime);
                                // T_nextping is measured from the stop of the first Ping that
                                // starts after that EPT packet to the start of the ping the helper
                                // returned. For example, 20.0 to 25.2 gives 5.2.
                                msgTypeTimeDiffInSec = objpingtimes.dStartTime - objPreviousping.dStopTime;
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TSTrep_rx_06, objpingtimes.GlobalPktIndex, objPreviousping.dStopTime, objpingtimes.dStartTime);
                                // The bounds are inclusive, and a value outside 4 to 6 is reported
                                // as Info, not FAIL. For example, 6.0 passes and 6.5 gives Info.
                                if (msgTypeTimeDiffInSec >= 4d && msgTypeTimeDiffInSec <= 6d)
                                    TSTrep_rx_06.UpdateTestResult(TestResult.PASS);
                                else
                                    TSTrep_rx_06.UpdateTestResult(TestResult.Info);

                                TSTrep_rx_06.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(msgTypeTimeDiffInSec, Units.MilliSec) + " Limts[4 Sec ~ 6 Sec]");
                            }
                            else
                            {
                                TSTrep_rx_06.UpdateTestResult(TestResult.FAIL);
                                TSTrep_rx_06.UpdateTestDesc("BSUT could not attach after EPT packet.");
                            }
                            qITest.AddTest(TSTrep_rx_06);
                        }
                        else
                        {
                            TSTrep_rx_05.UpdateTestResult(TestResult.FAIL);
                            TSTrep_rx_05.UpdateTestDesc("Tester unable to send EPT packet..");
                            qITest.AddTest(TSTrep_rx_05);
                        }
                    }
                    else
                    {
                        // Here a negotiation phase exists but no calibration phase was found
                        // before it. Step 1, already marked PASS and added, is then set to FAIL
                        // with this description.
                        TSTrep_rx_01.UpdateTestDesc("BSUT could not enter into Negotiation phase..");
                        TSTrep_rx_01.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(TSTrep_rx_01);
                    }

                }
                else
                {
                    int index = 0;
                    QIMsg objsrppktoP = null;
                    QIMsg objsrppktoP2 = null;
                    // Walks the calibration phases at most once per captured phase. Each pass asks
                    // for a calibration phase relative to index, and index moves to the returned
                    // phase's index when that phase doesn't yield a usable answer.
                    for (int i = 0; i < qIvalidationhelper.QIPhaseControl.Count; i++)
                    {
                        objNeg = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, index, 0, MsgType.SendPkts);
                        if (objNeg != null)
                        {
                            objsrppktoP2 = ObjComm.objhelper.GetExpectedLastQIMessage(objNeg.qIMsgs, MsgType.SendPkts, MsgDecodedEnum.FOD_Param1_Value, 5, -1);

                            if (objsrppktoP2 != null)
                            {
                                // The loop stops at the first calibration phase whose last SRQ/rep
                                // (FOD_Param1_Value 5) is directly followed by an ErrChk-category
                                // message.
                                objsrppktoP = ObjComm.objhelper.GetImmediateQImsg(objNeg.qIMsgs, objsrppktoP2, false, MsgDecodedEnum.COMMUNICATION);
                                if (objsrppktoP != null && objsrppktoP.msgCategory == MsgCategory.ErrChk)
                                    break;
                                else
                                    index = objNeg.index;
                            }
                            else
                                index = objNeg.index;
                        }
                    }

                    // Only step 1 is reported on this path. A non-ACK answer to SRQ/rep is Info,
                    // and an ACK or no pair found at all is FAIL.
                    if (objsrppktoP2 != null && objsrppktoP != null)
                    {
                        if (objsrppktoP.msgType != MsgType.ACK)
                        {
                            TSTrep_rx_01.UpdateTestDesc("Transmitter sent " + objsrppktoP.msgType + " response for SRQ/rep data packet.");
                            TSTrep_rx_01.UpdateTestResult(TestResult.Info);
                            qITest.AddTest(TSTrep_rx_01);
                        }
                        else
                        {
                            TSTrep_rx_01.UpdateTestDesc("Tester unable to send EPT/rep data packet with SRQ/Rep - ACK response.");
                            TSTrep_rx_01.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(TSTrep_rx_01);
                        }
                    }
                    else
                    {
                        TSTrep_rx_01.UpdateTestDesc("Tester unable to send EPT/rep data packet..");
                        TSTrep_rx_01.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(TSTrep_rx_01);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return bresult;
        }

        #endregion TD_8_4_8 : Implementation of TD_8_4_8

        /// <summary>
        /// Defines the three messages the wait in ExecuteTestcase watches for, in order 1 to 3: an
        /// ErrChk communication message, a sent packet with FOD_Param1_Value 5, and a received
        /// packet with Neg 12. Each has operator text for when it is seen and for when it is still
        /// missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst = new List<StatusMessageElement>();
            StatusMessageElement str = new StatusMessageElement(MsgType.ErrChk, false, 1, MsgDecodedEnum.COMMUNICATION);
            str.strReceivedExpData = "Tester establishes Communication with BSUT.";
            str.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lst.Add(str);
            StatusMessageElement str1 = new StatusMessageElement(MsgType.SendPkts, false, 2, MsgDecodedEnum.FOD_Param1_Value, 5);
            str1.strReceivedExpData = "Tester sent SRQ/rep data packet.";
            str1.strNotreceivedExpData = "Tester yet to send SRQ/rep data packet, please adjust the coil!";
            lst.Add(str1);
            StatusMessageElement str2 = new StatusMessageElement(MsgType.RecPkts, false, 3, MsgDecodedEnum.Neg, 12);
            str2.strReceivedExpData = "Tester sent EPT/rep data packet.";
            str2.strNotreceivedExpData = "Tester yet to send EPT/rep data packet, please adjust the coil!";
            lst.Add(str2);
            // The count given to StatusMessage is the list length, so adding or removing an
            // element keeps it consistent.
            return new StatusMessage(lst, lst.Count);
        }
    }
}
