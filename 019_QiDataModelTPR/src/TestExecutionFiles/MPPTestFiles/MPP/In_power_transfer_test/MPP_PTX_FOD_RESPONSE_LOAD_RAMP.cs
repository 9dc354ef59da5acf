/*
 * Runs the load-ramp FOD response test for an MPP transmitter. ExecuteTestcase prompts the
 * operator, starts the MPP test case and toggles the PTx offline and online with pop-ups muted. It
 * then waits for messages and stores one capture. ValidateSubTest treats that capture as a chain:
 * power-transfer phase, 450 mA command, stable control near 12 V, then the 550 mA command with
 * consecutive XCE packets. It goes on to the Prect comparison, the 50 mA step, NAK checks on PLA
 * packets, one-minute monitoring and a shutdown check. A stage that fails ends the chain there.
 */
using AppFrameWork;
using Newtonsoft.Json.Linq;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.In_power_transfer_test
{
    public class MPP_PTX_FOD_RESPONSE_LOAD_RAMP : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ValidateTest()
        {
            var retVal = false;
            // Only the first capture is validated. With none stored, the whole test is marked
            // INCONCLUSIVE instead.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify the setup and rerun.", -1);
            }
            return retVal;
        }

        public override bool ExecuteTestcase()
        {
            Boolean retVal = false;
            // The service is started before the selection check, and Stop_Service below runs on
            // both paths, so the pair stays balanced.
            ObjComm.Start_Service(testCase.TestId, null, false, 1000);

            if (testCase.TestResultObject.m_IsSelected)
            {

                CoilType Ptx_Coil = CoilType.Simul8W_3;
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                // The position text is taken from the test case enum and shown to the operator in
                // the placement prompt.
                string strPos = CommonHelper.GetPositionInfo_MPP(testCase.TestCaseEnum);

                FWAppObj.FWHost.ShowMessage("Power on PTx with its surface clear from TPR or RFO#MPP and click OK", FWAppObj.FWHost.AppDisplayName);
                ObjComm.startTestCase_MPP(4, Ptx_Coil, MPP_TestCase_Phase.MPP, true, true, null, 0, 0);

                // Pop-ups are switched off only around the offline/online toggles, and the
                // previous setting is restored right after. Reordering these lines would leave
                // CommonHelper.Enable_Popup changed for later tests.
                Boolean Isenable = CommonHelper.Enable_Popup;
                CommonHelper.Enable_Popup = false;
                ObjComm.Pol_UserInteractions(TestAction.Offline, Ptx_Coil, false, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Online, Ptx_Coil, false, true, true);
                CommonHelper.Enable_Popup = Isenable;
                FWAppObj.FWHost.ShowMessage("Place the PTx on the TPR at position " + strPos + " and click OK", FWAppObj.FWHost.AppDisplayName);
                // Captured messages are read only after this wait returns, so the helper below
                // holds whatever arrived during it.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._6_13, Ptx_Coil));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return retVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            Boolean retVal = false;

            // All ten sub-results are created up front with numbers 1 to 10. Each is added to
            // testobj only on the branch that reaches it, so an early stop leaves the later ones
            // unreported.
            var test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish Communication with PTx", 1);

            var testLoadwith12V = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Initial condition(12V, 450mA)", 2);
            var testOneSecXCE1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : verify 5 consecutive XCE Packet ", 3);

            var testLoadRamp550mA = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : verify LoadRamp 550mA", 4);
            var testEndXCEFor550mA_LoadRamp = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : verify 5 consecutive XCE Packet after LoadRamp to 550mA", 5);

            var testLoadRamp50mA = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : verify LoadRamp 50mA", 6);
            var testVerifyPLA = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : verify PLA response", 7);
            var testPTx_Doesnotremovepowersignal = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : verify PTx does not remove power signal", 8);
            var testPrectComparision = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Prect1 is less than Prect2", 9);

            var testPLAMonitored = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Monitor PLA responses for atleast 1 minute", 10);

            // Holds the message index returned by IsconsecutiveXCE. A value above 0 is read as
            // success and is then used to locate the packet that ended the XCE run.
            var isconsecutive = 0;
            try
            {
                // Looks up the power-transfer phase containing Extended_Control_Error packets.
                // Every later search for XCE, PLA and Ack/Nak packets runs inside this phase's
                // qIMsgs.
                QIPhaseControl qIXCEPhase1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Extended_Control_Error);

                if (qIXCEPhase1 != null)
                {
                    // Finds the 450 mA EPT load command among the assertion messages. It anchors
                    // the start of the whole timeline.
                    AssersionMsg msg_450mA_InitialLoad = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 450, EloadMode.EPTLoad, -1);

                    if (msg_450mA_InitialLoad != null)
                    {
                        // The first Dynamic_Control assertion after the 450 mA command is taken as
                        // the end of that load ramp.
                        AssersionMsg LoadRampEnd_450mA = QIPktData.FWassersionMsgs.Find(x =>
                        x.dStartTime > msg_450mA_InitialLoad.dStartTime
                        && x.msgType == MsgType.Dynamic_Control);
                        if (LoadRampEnd_450mA == null)
                        {
                            testLoadwith12V.UpdateTestResult(TestResult.INCONCLUSIVE);
                            testLoadwith12V.UpdateTestDesc("Load ramp to 450mA failed, Verify setup and rerun", -1);
                            testobj.AddTest(testLoadwith12V, true);
                            return false;
                        }
                        // The first XCE assertion after the ramp end marks the point by which
                        // control should be stable.
                        var XCE_Ideal = QIPktData.FWassersionMsgs.Find(x =>
                         x.dStartTime > LoadRampEnd_450mA.dStartTime
                         && x.msgType == MsgType.Extended_Control_Error);
                        if (XCE_Ideal == null)
                        {
                            testLoadwith12V.UpdateTestResult(TestResult.INCONCLUSIVE);
                            testLoadwith12V.UpdateTestDesc("Control not stabilized after Load ramp to 450mA, Verify setup and rerun", -1);
                            testobj.AddTest(testLoadwith12V, true);
                            return false;
                        }
                        if (XCE_Ideal != null)
                        {


                            // Takes the last XCE packet of the phase that starts before XCE_Ideal.
                            // Its start time is the reference for reading the stable Vrect, Irect
                            // and Prect at the 450 mA load.
                            var PrectXCE1 = qIXCEPhase1.qIMsgs.FindAll(x => x.msgType == MsgType.Extended_Control_Error && x.dStartTime < XCE_Ideal.dStartTime).Last();
                            if (PrectXCE1 != null)
                            {
                            double StbFinVrect, StbFinIrect;
                            double StbFinPrect, StabFinIout, StabFinVout;
                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(PrectXCE1.dStartTime, out StbFinVrect, out StbFinIrect, out StbFinPrect, out StabFinVout, out StabFinIout);
                            // Vrect is rounded to three decimals before the window check, so
                            // 11.9996 becomes 12.000 and is compared as such.
                            StbFinVrect = Math.Round(StbFinVrect, 3);

                            // Gets the accepted Vrect window for a 12 V target. Inside it both the
                            // 12 V result and the control-stabilized result pass.
                            ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(12, out double Vrect_min, out double Vrect_max);

                            if (StbFinVrect >= Vrect_min && StbFinVrect <= Vrect_max)
                            {
                                testLoadwith12V.UpdateTestResult(TestResult.PASS);
                                testLoadwith12V.UpdateTestDesc("Load ramp to 450mA, 12V is achieved, Measured Vrect voltage is " + StbFinVrect.ToString("##.###") + "V", -1);
                                // Timing is mapped to a point 0.008 before the packet start, the
                                // same offset used for the Prect measurements below.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testLoadwith12V, PrectXCE1.GlobalPktIndex, PrectXCE1.dStartTime - 0.008, PrectXCE1.dStartTime - 0.008);
                                testobj.AddTest(testLoadwith12V, true);

                                testOneSecXCE1.UpdateTestResult(TestResult.PASS);
                                testOneSecXCE1.UpdateTestDesc("Control stabilized", -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testOneSecXCE1, PrectXCE1.GlobalPktIndex, PrectXCE1.dStartTime, PrectXCE1.dStopTime);
                                testobj.AddTest(testOneSecXCE1, true);


                                // The 550 mA command is searched by message index after the 450 mA
                                // command, not by time. It must be an Operation-category EPT load
                                // message with value 550.
                                AssersionMsg msg_550mA_InitialLoad = QIPktData.FWassersionMsgs.Find(x =>
                              x.iMsgInd > msg_450mA_InitialLoad.iMsgInd
                              && x.msgCategory == MsgCategory.Operation
                              && x.eloadMode == EloadMode.EPTLoad
                              && x.EloadValue == 550);

                                if (msg_550mA_InitialLoad != null)
                                {
                                    // Gathers XCE packets later than the 550 mA command by both
                                    // index and start time. IsconsecutiveXCE then checks them for
                                    // a consecutive run and records on
                                    // testEndXCEFor550mA_LoadRamp.
                                    var end = qIXCEPhase1.qIMsgs.FindAll(x => x.iMsgInd > msg_550mA_InitialLoad.iMsgInd && x.msgType == MsgType.Extended_Control_Error && x.dStartTime > msg_550mA_InitialLoad.dStartTime);
                                    isconsecutive = ObjComm.obj_MPPhelper.IsconsecutiveXCE(testEndXCEFor550mA_LoadRamp, out QIMsg PrectXCE2_Start, out QIMsg PrectXCE2_End, end, 1, 5, true);
                                    if (isconsecutive > 0)
                                    {
                                        // The packet is found by matching iMsgInd to the returned
                                        // index. An exception here or below is caught by the outer
                                        // handler and logged, and results added so far stay in
                                        // testobj.
                                        var PrectXCE2 = qIXCEPhase1.qIMsgs.Find(x => x.iMsgInd == isconsecutive);
                                        double StbVrect_After550mA, StbIrect_After550mA;
                                        double StbPrect_After550mA, StbIout_After550mA, StbVout_After550mA;
                                        ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(PrectXCE2.dStartTime, out StbVrect_After550mA, out StbIrect_After550mA,
                                            out StbPrect_After550mA, out StbVout_After550mA, out StbIout_After550mA);
                                        testEndXCEFor550mA_LoadRamp.UpdateTestResult(TestResult.PASS);
                                        testEndXCEFor550mA_LoadRamp.UpdateTestDesc("Control stabilized after Load ramp 550mA", -1);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(testEndXCEFor550mA_LoadRamp, PrectXCE2.GlobalPktIndex, PrectXCE2.dStartTime, PrectXCE2.dStopTime);
                                        testobj.AddTest(testEndXCEFor550mA_LoadRamp, true);


                                        // The first PLA after PrectXCE1 supplies Prect as reported
                                        // by the PTx. When it is found, this value replaces the
                                        // locally measured StbFinPrect.
                                        var PLA2_end = qIXCEPhase1.qIMsgs.Find(x =>
                                         x.msgType == MsgType.Sent_Received_PLA
                                         && x.dStartTime > PrectXCE1.dStartTime);
                                        if (PLA2_end != null)
                                        {

                                            StbFinPrect = PLA2_end.iMsgElements.GetMsgElement(MsgDecodedEnum.Prect_from_PTX).DecodedVal;
                                        }
                                        else
                                        {

                                            testPrectComparision.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            testPrectComparision.UpdateTestDesc("Tester unable to send PLA packet after applying 450mA", -1);
                                        }
                                        // Same lookup for the 550 mA stage, starting after
                                        // PrectXCE2. If no PLA is found, the value from
                                        // GetStableRectifiedValues_during_XCE stays in use.
                                        var PLA3 = qIXCEPhase1.qIMsgs.Find(x =>
                                                                  x.msgType == MsgType.Sent_Received_PLA
                                                                  && x.dStartTime > PrectXCE2.dStartTime);
                                        if (PLA3 != null)
                                        {

                                            StbPrect_After550mA = PLA3.iMsgElements.GetMsgElement(MsgDecodedEnum.Prect_from_PTX).DecodedVal;
                                        }
                                        else
                                        {
                                            testPrectComparision.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            testPrectComparision.UpdateTestDesc("Tester unable to send PLA packet after applying 550mA", -1);
                                        }
                                        testPrectComparision.UpdateTestDesc("Recorded Prect1: " + StbFinPrect.FormatPower() + " \n " +
                                            "Recorded Prect2: " + StbPrect_After550mA.FormatPower(), -1);
                                        // Strict comparison: Prect1 5.2 W against Prect2 6.1 W
                                        // passes, while equal values fail.
                                        if (StbFinPrect < StbPrect_After550mA)
                                            testPrectComparision.UpdateTestResult(TestResult.PASS);
                                        else
                                            testPrectComparision.UpdateTestResult(TestResult.FAIL);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(testPrectComparision, PrectXCE1.GlobalPktIndex,
                                            PrectXCE1.dStartTime - 0.008, PrectXCE2.dStartTime - 0.008);
                                        testobj.AddTest(testPrectComparision, true);

                                        // Both Prect values are stored as measurements, each
                                        // stamped 0.008 before its XCE packet start.
                                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Rectified_Power_under_test, (PrectXCE1.dStartTime - 0.008).ToString(), StbFinPrect, Measurement_Unit.Watt, Measurement_Unit_Prefix.milli));
                                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Power_tx_Power, (PrectXCE2.dStartTime - 0.008).ToString(), StbPrect_After550mA, Measurement_Unit.Watt, Measurement_Unit_Prefix.milli));
                                        // The 50 mA command is searched after the index that ended
                                        // the consecutive XCE run, so it must follow the 550 mA
                                        // stabilization.
                                        AssersionMsg msg_50mA_InitialLoad = QIPktData.FWassersionMsgs.Find(x =>
                                      x.iMsgInd > isconsecutive
                                      && x.msgCategory == MsgCategory.Operation
                                      && x.eloadMode == EloadMode.EPTLoad
                                      && x.EloadValue == 50);

                                        if (msg_50mA_InitialLoad != null)
                                        {
                                            testLoadRamp50mA.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testLoadRamp50mA, msg_50mA_InitialLoad, "LoadRamp configured to 50mA");
                                            testobj.AddTest(testLoadRamp50mA, true);

                                            // Keeps PLA packets after the 50 mA command whose stop
                                            // time is within 60 of that command's stop time. This
                                            // is the window used for the monitoring and
                                            // inconclusive checks.
                                            var plaAfterLoadRamp50mA = qIXCEPhase1.qIMsgs.FindAll(x =>
                                            x.iMsgInd > msg_50mA_InitialLoad.iMsgInd &&
                                            x.dStopTime <= msg_50mA_InitialLoad.dStopTime + 60 &&
                                            x.msgType == MsgType.Sent_Received_PLA);

                                            // The NAK scan covers every PLA after the 550 mA
                                            // command, not only those after 50 mA. The first NAK
                                            // found marks the result FAIL and ends the scan.
                                            var Packets = qIXCEPhase1.qIMsgs.FindAll(x => x.dStartTime > msg_550mA_InitialLoad.dStartTime && x.msgType == MsgType.Sent_Received_PLA);



                                            foreach (var item in Packets)
                                            {

                                                // Finds the Ack/Nak reply to this PLA. A missing
                                                // reply or a non-NAK reply leaves the result
                                                // unchanged.
                                                var NextAckorNak = ObjComm.obj_MPPhelper.GetQImessageResponse(qIXCEPhase1.qIMsgs, item, MsgDecodedEnum.PLA_Ack_Nak);
                                                if (NextAckorNak != null)
                                                {
                                                    if (NextAckorNak.msgType == MsgType.Neg_Ack)
                                                    {
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testVerifyPLA, NextAckorNak, " NAK response for PLA packet was found");
                                                        ModuleHelperTPR.Map_TestResult_Index_Timing(testVerifyPLA,
                                                                                                    item.GlobalPktIndex, PrectXCE1.dStartTime, PrectXCE2.dStopTime);

                                                        testVerifyPLA.UpdateTestResult(TestResult.FAIL);
                                                        break;
                                                    }
                                                }
                                            }

                                            if (plaAfterLoadRamp50mA.Count > 0)
                                            {
                                                // The monitoring window covers all phase messages
                                                // that start after the first PLA in the 50 mA
                                                // window. Its span runs from the first start to the
                                                // last stop time.
                                                var examintaionperiod = qIXCEPhase1.qIMsgs.FindAll(x => x.dStartTime > plaAfterLoadRamp50mA.First().dStartTime);
                                                if (examintaionperiod.Count > 0)
                                                {
                                                    // Example: a span of 45 is below 60 and gives
                                                    // INCONCLUSIVE, while a span of 75 passes.
                                                    if (Math.Abs(examintaionperiod.Last().dStopTime - examintaionperiod.First().dStartTime) < 60)
                                                    {
                                                        testPLAMonitored.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                        testPLAMonitored.UpdateTestDesc("TPR unable to monitor PTx response after every PLA packets for at least 1 minute.", -1);
                                                    }
                                                    else
                                                    {
                                                        testPLAMonitored.UpdateTestResult(TestResult.PASS);
                                                        testPLAMonitored.UpdateTestDesc("TPR monitored PTx response after every PLA packets for at least 1 minute after stabilizing.", -1);
                                                    }
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testPLAMonitored, examintaionperiod.First().GlobalPktIndex, examintaionperiod.First().dStartTime, examintaionperiod.Last().dStopTime);

                                                }
                                                else
                                                {
                                                    testPLAMonitored.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                    testPLAMonitored.UpdateTestDesc("TPR unable to send PLA packets after load ramp.", -1);
                                                }
                                                testobj.AddTest(testPLAMonitored, true);
                                            }
                                            else
                                            {
                                                testVerifyPLA.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                testVerifyPLA.UpdateTestDesc("No sufficient PLA packets sent", -1);
                                            }
                                            // PASS is given only when the scan found no NAK and at
                                            // least one PLA fell in the 50 mA window.
                                            if (testVerifyPLA.TestResult != TestResult.FAIL && testVerifyPLA.TestResult != TestResult.INCONCLUSIVE)
                                            {
                                                testVerifyPLA.UpdateTestDesc("NAK response was not found for PLA packets", -1);
                                                testVerifyPLA.UpdateTestResult(TestResult.PASS);
                                            }

                                            testobj.AddTest(testVerifyPLA, true);

                                            // Looks for a PowerTxIdent phase with a Shutdown
                                            // message after the XCE phase index. Finding one means
                                            // the PTx left power transfer, which is reported as
                                            // FAIL.
                                            QIPhaseControl qIPT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PowerTxIdent, qIXCEPhase1.index, 0, MsgType.Shutdown);
                                            if (qIPT_Phase != null)
                                            {
                                                // With no PLA after 50 mA no packet matches and the
                                                // fail is reported without a packet.
                                                var PT_Ident = qIPT_Phase.qIMsgs.Find(x => x.msgType == MsgType.Shutdown && x.dStartTime < plaAfterLoadRamp50mA.FindLast(y => y != null)?.dStartTime);

                                                testPTx_Doesnotremovepowersignal.UpdateTestResult(TestResult.FAIL);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testPTx_Doesnotremovepowersignal, PT_Ident, "PTx removed power signal before Power Transfer stabilized");
                                                testobj.AddTest(testPTx_Doesnotremovepowersignal, true);
                                            }
                                            else
                                            {
                                                testPTx_Doesnotremovepowersignal.UpdateTestResult(TestResult.PASS);
                                                testPTx_Doesnotremovepowersignal.UpdateTestDesc("PTx didn't removed power signal", -1);
                                                testobj.AddTest(testPTx_Doesnotremovepowersignal, true);
                                            }


                                        }
                                        else
                                        {
                                            testLoadRamp50mA.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            testLoadRamp50mA.UpdateTestDesc("LoadRamp 50mA configuration was failed, Verify setup and rerun", -1);
                                            testobj.AddTest(testLoadRamp50mA, true);
                                        }

                                    }
                                    else
                                    {
                                        testEndXCEFor550mA_LoadRamp.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        testEndXCEFor550mA_LoadRamp.UpdateTestDesc("Control is not stabilized, After applying 550mA", -1);
                                        testobj.AddTest(testEndXCEFor550mA_LoadRamp, true);
                                    }
                                }
                                else
                                {
                                    testLoadRamp550mA.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    testLoadRamp550mA.UpdateTestDesc("Load Ramp 550mA configuration was failed, Verify setup and rerun", -1);
                                    testobj.AddTest(testLoadRamp550mA, true);
                                }


                            }
                            else
                            {
                                testLoadwith12V.UpdateTestResult(TestResult.INCONCLUSIVE);
                                testLoadwith12V.UpdateTestDesc("Initial condition(12V) configuration was failed, Measured " + StbFinVrect.ToString("##.###") + "V, Verify setup and rerun", -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testLoadwith12V, PrectXCE1.GlobalPktIndex, PrectXCE1.dStartTime - 0.008, PrectXCE1.dStartTime - 0.008);
                                testobj.AddTest(testLoadwith12V, true);
                            }
                            }




                        }
                        else
                        {
                            testLoadwith12V.UpdateTestResult(TestResult.INCONCLUSIVE);
                            testLoadwith12V.UpdateTestDesc("Tester unable to send XCE packets, Verify the setup and rerun", -1);
                            testobj.AddTest(testLoadwith12V, true);
                        }
                    }
                    else
                    {
                        testLoadwith12V.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testLoadwith12V.UpdateTestDesc("Initial condition(450mA) configuration was failed, Verify setup and rerun", -1);
                        testobj.AddTest(testLoadwith12V, true);
                    }
                }
                else
                {
                    test.UpdateTestResult(TestResult.INCONCLUSIVE);
                    test.UpdateTestDesc("PTx failed to enter 360kHz Power Transfer Phase, Verify setup and rerun", -1);
                    testobj.AddTest(test, true);
                }
            }


            catch (Exception ex)
            {
                // Exceptions from any stage are logged with the test id. Results already added to
                // testobj remain, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }

            return retVal;
        }

    }
}
