/*
 * Runs an MPP power-transfer test on a 31 mm primary coil, records the message traffic, and then
 * judges the 128 kHz digital pings that follow an HPM request. ExecuteTestcase prompts for coil
 * placement, waits for messages and stores one QIvalidationhelper, and ValidateTest passes the
 * first helper to ValidateSubTest. ValidateSubTest gathers the messages of every Ping phase after
 * the power-transfer phase that holds a Get_PtxMaxPwrDissipationThreshold request. It feeds them
 * to three checks: the ping count or CFG response, the Vrect sampled before each data packet, and
 * the operating frequency of the duty-cycle assertions. A NAK to the CFG packet adds a GET[ERR]
 * check, and all results are attached to the parent in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;
using static AppFrameWork.ExtensionMethods;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Digital_Ping
{
    public class MPP_PTX_POW_Digital_Ping_128_HPM_Reping : TCExecutionAbstract
    {
        /// <summary>
        /// Pairs a data packet with the input voltage averaged in a window before it;
        /// VrectPingStartTime and Duration give that window in the same time units as the packet's
        /// dStartTime, and are reused to map reports to the trace.
        /// </summary>
        public class SSWithVrectValue
        {
            public QIMsg SSPacket;
            public double VrectPingStartTime;
            public double VRECTValue;
            public double Duration;

            public SSWithVrectValue(QIMsg sSPacket, double vrectPingStartTime, double vRECTValue, double duration)
            {
                SSPacket = sSPacket;
                VrectPingStartTime = vrectPingStartTime;
                VRECTValue = vRECTValue;
                Duration = duration;
            }
        }

        /// <summary>
        /// Message type code that is cast to MsgType to find the CFG packet sent after the first
        /// ping in ValidateTR_1.
        /// </summary>
        private const int CfgPacketMsgType = 81;

        bool is128HMPPingSupp = false;

        #region Pre-Exe and PreValidation Checks
        public override void PreExecutionCheck()
        {
           
        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        #endregion


        #region Testcase Execution
        public override bool ExecuteTestcase()
        {   
            bool pass = false;

            //Start recording traffic
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil type is used to start the test case, to prompt the user to place
                // the coil and to tag the captured helper, so all three must stay in step.
                CoilType CouplingCoilType = CoilType.MPP_PWR_PRIMARY_31mm;
                ObjComm.startTestCase_MPP_25W((int)TestCaseID._215B_MPP_TC_PTX_POW_Enter_HPM, CouplingCoilType, MPP_TestCase_Phase_25W.BPP, callreinit: true, monitor_Response: true);
                // ******* Place the DUT and Coil on charging surface, and then execute the remaining steps *****
                ObjComm.Pol_UserInteractions(TestAction.DISPLAY_USER_MESG, CoilType.PWR_NOT_SUPPORTED);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_COIL, CouplingCoilType);

                // Blocks until the firmware reports valid messages after placement; only then are
                // the updated messages taken as the snapshot for validation.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // ValidateTest reads only index 0 of this list, so a single capture per run is
                // what the validation expects.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._215B_MPP_TC_PTX_POW_Enter_HPM, CouplingCoilType));
                            
            }

            // Stop_Service runs whether or not the test case was selected, so every Start_Service
            // above is matched by a stop.
            ObjComm.Stop_Service(testCase.TestId);
            return pass;
        }
        #endregion

        #region Primary Ping Tests

        public override bool ValidateTest()
        {
            bool pass = false;
            // An empty helper list means nothing was captured, so the whole test becomes NA
            // without running any subtest.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]); //since only one result is expected

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(testCase.TestResultObject, TestResult.NA,
                       "Could not capture complete messages. Verify setup and rerun");


            return pass;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
          
            // Placeholder that collects an NA from the filter when no phase matches; when messages
            // are found it is replaced by the result returned from ValidateTR_1.
            var tr_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Validate Vrect ping128 HPM", 1);

            //Create subtestresult for measurements of Vrect_128_HPM
            var vrectTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Measure Vrect_128_HPM_n pings", 2);

            var fopTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Measure (fop_1, ..., fop_n)", 2);

            QIMsg nakmsg = null; QITestResult tr_3 = null;
            try
            {
                // The execution assertions feed two checks: ValidateTR_1 needs at least one to
                // treat the coil as placed, and validateTR_3 takes its Fop_DutyCycle entries from
                // them.
                var lassersion = ObjComm.obj_MPPhelper.GetLastExecutionAssertions(QiPktData.FWassersionMsgs);
                var lsttr = FilterMessagesAfterHPMRequestRepingTestcase(tr_1, QiPktData.QIPhaseControl);

                if (lsttr.Count > 0)
                {
                    tr_1 = ValidateTR_1(lassersion, lsttr, QiPktData.qIMsgs, out nakmsg);

                    // The GET[ERR] check only runs when the CFG packet was answered with a NAK;
                    // otherwise tr_3 stays null and is left out below.
                    if (nakmsg != null)
                        tr_3 = verify_Get_ERR_Response(QiPktData.qIMsgs, nakmsg);

                    validateTR_2(vrectTestResult, lsttr);

                    validateTR_3(fopTestResult, lassersion, lsttr);

                }
                else
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(tr_1, TestResult.NA, "No Ping_Phase observed after the HPM request sequence.");
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(vrectTestResult, TestResult.NA, "No Ping_Phase observed after the HPM request sequence.");
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(fopTestResult, TestResult.NA, "No Ping_Phase observed after the HPM request sequence.");

                }
               

            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }

            finally
            {
                
                // Runs after any exception too, so the three subtests are always attached in
                // whatever state they reached; when a NAK was seen, tr_3 sits right after tr_1.
                if (nakmsg != null) testobj.AddTest(new List<QITestResult>() { tr_1, tr_3, vrectTestResult, fopTestResult }, true);
                else
                testobj.AddTest(new List<QITestResult>() { tr_1, vrectTestResult, fopTestResult }, true);
            }

            return false;
        }

        #endregion
        /// <summary>
        /// Finds the first Power_transfer_Phase that contains a Get_PtxMaxPwrDissipationThreshold
        /// message and returns the messages of every later Ping_Phase, concatenated in the order
        /// the phases appear. It returns an empty list, with itest marked NA, when either is
        /// missing.
        /// </summary>
        public List<QIMsg> FilterMessagesAfterHPMRequestRepingTestcase(QITestResult itest, List<QIPhaseControl> phases)
        {
            List<QIMsg> lsttr = new List<QIMsg>() ;
            var PtPhase = phases.Find(x => x.PhaseType == Phase_Type.Power_transfer_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.Get_PtxMaxPwrDissipationThreshold) != null);
            if(PtPhase==null)
            {
                itest.UpdateTestResult(TestResult.NA);
                itest.UpdateTestDesc("Power transfer phase not found.");
            }
            else
            {
                // Compares phase indices, not times, so "after" follows the ordering of the phase
                // list; phases of other types in between are skipped.
                var phasesafterpt = phases.Where(x => x.index > PtPhase.index && x.PhaseType == Phase_Type.Ping_Phase).ToList();
                if (phasesafterpt?.Count == 0)
                {
                    itest.UpdateTestResult(TestResult.NA);
                    itest.UpdateTestDesc("128kHz Ping phase sequence was not found");
                    return lsttr;
                }
                foreach(var phase in phasesafterpt)
                {
                    lsttr.AddRange(phase.qIMsgs);
                }
            }
            
            return lsttr;
        }
        /// <summary>
        /// Rates the pings: with no assertions or no Get_Q_AccuratePingDC it is NA, one or two
        /// pings PASS, and three or more switch to checking the reply to the CFG packet. For
        /// example, 3 pings send it to the CFG branch, and a NAK there still passes but is returned
        /// through NakForConfig.
        /// </summary>
        private QITestResult ValidateTR_1(List<AssersionMsg> assersion,
            List<QIMsg> qimsg, List<QIMsg> UnfliteredMssgs, out QIMsg NakForConfig)
        {
            NakForConfig = null;
            var tr_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Validate Vrect ping128 HPM", 1);
            List<QIMsg> ping_detected = new List<QIMsg>();
            // Pings are only searched when assertions exist; the empty-assertion case is reported
            // first below, so "coil not placed" takes priority over "ping not found".
            if (assersion?.Count > 0)
                ping_detected = qimsg.FindAll(x => x.msgType == MsgType.Get_Q_AccuratePingDC);

            if (assersion.Count == 0)
            {
                tr_1.UpdateTestResult(TestResult.NA);
                tr_1.UpdateTestDesc("Coil not placed on PTx surface. Verify setup and rerun.");
                return tr_1;
            }

            if(ping_detected.Count == 0)
            {
                tr_1.UpdateTestResult(TestResult.NA);
                tr_1.UpdateTestDesc("128kHz ping not found");
                return tr_1;
            }

            if (ping_detected.Count <= 2)
            {
                tr_1.UpdateTestResult(TestResult.PASS);

                // Maps the result from the first ping's start to the last ping's stop, with the
                // last ping as the reference packet.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tr_1, ping_detected.LastOrDefault().GlobalPktIndex,
                   ping_detected.FirstOrDefault().dStartTime, ping_detected.LastOrDefault().dStopTime, string.Format("Observed digital ping count was {0}", ping_detected.Count));
               
            }
            else
            {
                // A fresh result with a different name and level replaces tr_1, so the parent sees
                // the CFG check in place of the ping-count check.
                tr_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify CFG response pattern ", 2);

                QIMsg cfgResponse = null;

                // Searches the unfiltered capture, not the Ping-phase subset, because the CFG
                // packet may lie outside those phases; only packets starting after the first ping
                // qualify.
                var firstchksum = UnfliteredMssgs.Find(
                    x => x.dStartTime > ping_detected.FirstOrDefault().dStartTime && 
                    x.msgType == (MsgType)CfgPacketMsgType);
                if (firstchksum == null)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(tr_1, TestResult.NA, "CFG packet not found");
                    return tr_1;
                }
                  
                cfgResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(UnfliteredMssgs,
                    firstchksum, MsgDecodedEnum.MessageType);
                if (!(cfgResponse==null))
                {
                    if(cfgResponse.msgType == MsgType.MPP_ACK)
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(tr_1, TestResult.PASS,
                            "MPP response pattern found for CFG packet", cfgResponse);
                    }
                    else if (cfgResponse.msgType == MsgType.MPP_NAK)
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(tr_1, TestResult.PASS,
                            "NAK response was observed for CFG", cfgResponse);
                        // Reported as PASS, but handing the NAK back makes ValidateSubTest run the
                        // GET[ERR] check on the traffic that follows it.
                        NakForConfig = cfgResponse;
                    }
                    else
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(tr_1, TestResult.FAIL,
                            "MPP response pattern of the PTx-DUT not found", cfgResponse);
                    }
                }
                else
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(tr_1, TestResult.FAIL,
                        "CFG response pattern of the PTxDUT not found", firstchksum, -1, -1);
                }
                
            }
            return tr_1;
        }

        /// <summary>
        /// Looks for the first Get_PtxStatus request after the NAK, by message index, whose
        /// StatusWord1 decodes to 9, then checks the PTx reply. It passes only when LogErrWord is 0
        /// and InfoWord is 1; both are cast to byte, so only their low 8 bits are compared.
        /// </summary>
        private QITestResult verify_Get_ERR_Response(List<QIMsg> UnfliteredMssgs, QIMsg responseconfig)
        {
            var tr_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify GET[ERR] response ", 3);
            var errReq = UnfliteredMssgs.Find( x=> x.iMsgInd > responseconfig.iMsgInd && 
            x.msgType == MsgType.Get_PtxStatus && x.iMsgElements.GetMsgElement(MsgDecodedEnum.StatusWord1) != null && 
            x.iMsgElements.GetMsgElement(MsgDecodedEnum.StatusWord1).DecodedVal == 9); //get_err
            if (!(errReq == null))
            {
                var errrespFromPTX = ObjComm.obj_MPPhelper.GetQImessageResponse(UnfliteredMssgs,
                    errReq, MsgDecodedEnum.MessageType);
                if (!(errrespFromPTX == null))
                {
                    byte Error = (byte)errrespFromPTX.iMsgElements.GetMsgElement(MsgDecodedEnum.LogErrWord).DecodedVal;
                    byte info = (byte)errrespFromPTX.iMsgElements.GetMsgElement(MsgDecodedEnum.InfoWord).DecodedVal;
                    var res = Error == 0 && info == 1;
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(tr_1,
                        res ?  TestResult.PASS : TestResult.FAIL,
                        string.Format("[Error={0}, Info={1}] response was observed for the GET[ERR] packet", Error, info),
                        errrespFromPTX, -1, -1);
                }
                else
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(tr_1, TestResult.FAIL,
                        "PTx Error Status Packet not found", errReq, -1, -1);
                }
            }
            else
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(tr_1, TestResult.NA,
                    "GET[ERR] packet was not observed");
            }
            return tr_1;
        }

        /// <summary>
        /// Measures Vrect before every Data_Packet in the Ping-phase messages. It fails on the
        /// first value below 0 V or above 19 V and reports that packet with its sampling window; a
        /// value of exactly 19 V passes.
        /// </summary>
        private void validateTR_2(QITestResult itest, List<QIMsg> mssgs)
        {
            List<QIMsg> lstdatapkts = new List<QIMsg>();

            lstdatapkts = mssgs.FindAll(x => x.msgType == MsgType.Data_Packet);

            if (lstdatapkts.Count == 0)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest,
                    TestResult.NA, "Insufficient data packet observed to measure Vrect_128_HPM_n pings");
            }
            else
            {
                var ssResponses = MeasureVrectBeforeSSPacket(lstdatapkts);

                if (ssResponses.Count == 0)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest,
                             TestResult.NA, "Insufficient pings observed to measure Vrect_128_HPM_n");
                    return;
                }

                var result = ssResponses.Find(x => x.VRECTValue < 0 || x.VRECTValue > 19);

                if (!(result==null))
                {
                       ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest,
                        TestResult.FAIL, string.Format("Vrect_128_HPM_n: {0}V is not within the range of ≤ 19 V", result.VRECTValue),
                       result.SSPacket, result.VrectPingStartTime, result.VrectPingStartTime + result.Duration);
                }
                else
                {
                    // Reached only when every measured value is in range, so each sub-result
                    // written there is a PASS.
                    updateVrectForPass(ssResponses,itest);
 
                }
            }

        }

        /// <summary>
        /// Adds one PASS child per value for at most the first five entries and records each as a
        /// measurement. Index 0, 1 and 2 map to the ping1, ping2 and ping3 measurement types.
        /// Finally it sets the parent to PASS with an empty description.
        /// </summary>
        private void updateVrectForPass(List<SSWithVrectValue> VrectInPings, QITestResult parentItest)
        {
            //Vrect_128_HPM_1
            for (int i = 0; i < 5 && i < VrectInPings.Count; i++)
            {
                QITestResult testResult = new QITestResult(string.Format("Vrect_128_HPM_{0}", (i + 1)));
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(testResult,
                        TestResult.PASS, string.Format("Vrect_128_HPM_{0}: {1} is within the range of ≤ 19 V", (i + 1), VrectInPings[i].VRECTValue),
                       VrectInPings[i].SSPacket, VrectInPings[i].VrectPingStartTime, VrectInPings[i].VrectPingStartTime + VrectInPings[i].Duration);
                parentItest.AddTest(testResult, true);

                MeasurmentType measurementType = MeasurmentType._31mm_100Pos_Vrect_ping1;
                if (i == 0)
                    measurementType = MeasurmentType._31mm_100Pos_Vrect_ping1;
                else if (i == 1)
                    measurementType = MeasurmentType._31mm_100Pos_Vrect_ping2;
                else if (i == 2)
                    measurementType = MeasurmentType._31mm_100Pos_Vrect_ping3;
                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(measurementType,
                                VrectInPings[i].VrectPingStartTime.ToString(), VrectInPings[i].VRECTValue, Measurement_Unit.Volt, Measurement_Unit_Prefix.Exe0));
            }
            ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(parentItest,
            TestResult.PASS, "");
        }

        /// <summary>
        /// Checks that every Fop_DutyCycle assertion inside the message window lies within
        /// 127.5–128.5 kHz after rounding to one decimal, so the bounds themselves pass. For
        /// example, 128.54 rounds to 128.5 and passes, while 128.56 rounds to 128.6 and fails.
        /// </summary>
        private void validateTR_3(QITestResult itest, List<AssersionMsg> assersionMsgs, List<QIMsg> mssgs)
        {
            var pings = mssgs.Where(x => x.msgType == MsgType.Get_Q_AccuratePingDC).ToList();
            List<AssersionMsg> fopcyclesNotInRange = new List<AssersionMsg>();
            var fopcycles = new List<AssersionMsg>();
            // The window runs from the first message's start, inclusive, to the last message's
            // start, exclusive, so a cycle starting exactly at the last message is not counted.
            fopcycles = assersionMsgs.FindAll(
                assersionMsg => assersionMsg.msgType == MsgType.Fop_DutyCycle && 
                assersionMsg.dStartTime >= mssgs.FirstOrDefault().dStartTime && assersionMsg.dStartTime < mssgs.LastOrDefault().dStartTime);

            if (fopcycles.Count == 0)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, 
                    TestResult.NA, "unable to measure fop");
                return;
            }

            // Zip pairs each ping with the next one, so n pings give n-1 intervals; cycles after
            // the last ping, or all cycles when there is no ping, are checked below. The lambda's return
            // value is thrown away; ToList only forces it to run so that out-of-range cycles are
            // collected.
            pings.Zip(pings.Skip(1), (ping1, ping2) => {
                var fopcyclesBwPings = assersionMsgs.Where(assersionMsg => assersionMsg.msgType == MsgType.Fop_DutyCycle
                 && assersionMsg.dStartTime >= ping1.dStartTime && assersionMsg.dStartTime < ping2.dStartTime
                 && (Math.Round(assersionMsg.F_operatingFreq_kHz, 1) < 127.5 || Math.Round(assersionMsg.F_operatingFreq_kHz, 1) > 128.5));

                fopcyclesNotInRange.AddRange(fopcyclesBwPings);
                return 0;
            }).ToList();
            // Covers the cycles from the last ping onward, or every windowed cycle when no ping
            // exists; together with the Zip above, each cycle from the first ping on is checked
            // once.
            fopcyclesNotInRange.AddRange(fopcycles.Where(assersionMsg => (pings.Count == 0 || assersionMsg.dStartTime >= pings.Last().dStartTime)
                 && (Math.Round(assersionMsg.F_operatingFreq_kHz, 1) < 127.5 || Math.Round(assersionMsg.F_operatingFreq_kHz, 1) > 128.5)));

      

            // With 4 cycles, for example, the text reads "(fop_1, ..., fop_4)"; a single cycle
            // gets the short form.
            var limit = fopcycles.Count > 1 ? string.Format("Limit[127.5 kHz < (fop_1, ..., fop_{0}) < 128.5 kHz]", fopcycles.Count) : "Limit[127.5 kHz < fop < 128.5 kHz]";

            if (fopcyclesNotInRange.Count > 0)
            {
                // Only the first out-of-range cycle is named and mapped, even when several fail.
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest,
                    TestResult.FAIL, string.Format("fop cycles:[{0}]kHz not in range, {1}", fopcyclesNotInRange.FirstOrDefault().F_operatingFreq_kHz, limit),
                    fopcyclesNotInRange.FirstOrDefault(), -1, -1);
            }
            else
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest,
                    TestResult.PASS, "All fop cycles in range, " + limit,
                    fopcycles.FirstOrDefault(), fopcycles.FirstOrDefault().dStartTime, fopcycles.LastOrDefault().dStopTime);

            // Runs for both PASS and FAIL and stores only the first cycle's frequency, in kHz, as
            // the 128 kHz fop measurement.
            testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(
              MeasurmentType.FOP_128kHz,
              fopcycles.FirstOrDefault().dStartTime.ToString(), fopcycles.FirstOrDefault().F_operatingFreq_kHz,
              Measurement_Unit.Hertz, Measurement_Unit_Prefix.eKilo));
        }

        /// <summary>
        /// For each packet, the window starts 11 ms before the packet. The voltage is averaged from
        /// 0.1 ms after that point over 2 ms, while the stored start omits the 0.1 ms. For example,
        /// a packet at 1.000 starts the window at 0.989 and averages from 0.9891, and the report
        /// maps 0.989 to 0.991.
        /// </summary>
        private List<SSWithVrectValue> MeasureVrectBeforeSSPacket(List<QIMsg> pingAndSignalStrength)
        {
            List<SSWithVrectValue> list = new List<SSWithVrectValue>();
            list = (from QIMsg mssg in pingAndSignalStrength
                    let Vrect_ping1Measuerement_Starttime = mssg.dStartTime - 11E-03
                    let Vrect_ping1Measuerement_Duration = 2E-03
                    let VRECTPIN = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)DataCaptureSource.Input_Voltage, Vrect_ping1Measuerement_Starttime + 01E-04, Vrect_ping1Measuerement_Duration, "")
                    select new SSWithVrectValue(mssg, Vrect_ping1Measuerement_Starttime, VRECTPIN, Vrect_ping1Measuerement_Duration)).ToList();
            return list;
        }

        /// <summary>
        /// Looks only from the third entry onward and returns the highest value above the given
        /// one, or null when none is higher.
        /// </summary>
        private SSWithVrectValue TakeVrectMaxFromThirdPings(
            List<SSWithVrectValue> VrectInPings, SSWithVrectValue maxVrectValueInFirstTwo)
        {
            var value =  VrectInPings.Skip(2).Where(v => v.VRECTValue > maxVrectValueInFirstTwo.VRECTValue).OrderByDescending(v=> v.VRECTValue).FirstOrDefault();
            return value;
        }

    }
   
}
