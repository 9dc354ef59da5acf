/*
 * Runs an MPP in-power-transfer test against a power transmitter and grades the captured packet
 * trace. ExecuteTestcase guides the operator through placement and sets the tester load to a
 * percentage of potential power. It then runs the in-power-transfer phases and stores one
 * validation helper built from the received messages. ValidateTest hands the first stored helper
 * to ValidateSubTest, which works through the 360 kHz power transfer phase. It checks in turn that
 * the power signal is kept, that control stabilizes after the load ends, rectified power against
 * the negotiated ECAP power, PLA responses and monitoring time, and the MPP_FOD offset the tester
 * applied. The percentOfPP field carries the load percentage from execution to validation.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.In_power_transfer_test
{
    public class MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC1 : TCExecutionAbstract
    {
        /// <summary>
        /// Written only by ExecuteTestcase and read by ValidateSubTest, so validation on an
        /// instance that never executed sees the default 0, which skips the Prect level check and
        /// treats it as passed.
        /// </summary>
        int percentOfPP = 0;
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// This method checks prerequisites before any execution steps.
        /// Returns false if not met.
        /// </summary>
        public override bool PreValidationCheck()
        {
            // No prerequisite is checked here, so validation is always allowed to proceed.
            return true;
        }

        /// <summary>
        /// This method executes main test
        /// </summary>


        public override bool ExecuteTestcase()
        {
            bool TCRes = false;

            // The service is started before the selection check and stopped after it, so it runs
            // even for an unselected test case; messages are captured and stored only when the
            // case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.MPP_LMA;

                string strPtxPlacement = CommonHelper.GetPositionInfo_MPP(testCase.TestCaseEnum);

                /////place PTx with clear surface
                FWAppObj.FWHost.ShowMessage("Power on PTx with its surface clear from TPR or RFO#MPP and click OK", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                // The sub-test ID taken from the test-case enum is the load percentage. For
                // example, 50 configures the load for half of potential power, and ValidateSubTest
                // later expects rectified power near half the ECAP value.
                percentOfPP = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);

                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(percentOfPP);

                // The in-power-transfer phases start with the MPP_LMA coil type chosen above. The
                // operator interactions that follow use HPM for the interface-error step and the
                // chosen coil for DUT placement.
                ObjComm.startTestCase_MPP(2, coilType, MPP_TestCase_Phase.InPowerTransfer_TestPhases);
                //Verify end power transfer & redetection
                ObjComm.Pol_UserInteractions(TestAction.InterfaceErrors, CoilType.HPM);
                ObjComm.Pol_UserInteractions(TestAction.PlaceDUT, coilType);

                //Prompt user to place the PTx
                FWAppObj.FWHost.ShowMessage("Please click OK and place the PTx on the TPR at position " + strPtxPlacement, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // Wait for minimum of 10s and maximum of 180s for valid messages
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The single helper added per run pairs the updated message capture with the coil
                // type; ValidateTest reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));

            }
            ObjComm.Stop_Service(testCase.TestId);

            // TCRes is never changed, so false is returned on every path; the captured data
            // travels through qIvalidationhelpers instead.
            return TCRes;
        }

        /// <summary>
        /// This method validates usecases based on packets captured during execution
        /// </summary>

        public override bool ValidateTest()
        {
            var TCRes = false;
            // Only the first captured helper is validated. With none, for example when the case
            // was not selected, the overall result becomes Error with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify the setup and rerun.");
            }
            return TCRes;
        }

        /// <summary>
        /// Each check is nested inside the previous one's success, so a failure records one Error
        /// or FAIL subtest and the deeper subtests are never added. The returned flag is false on
        /// every path.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool TCRes = false;
            double stablevalue_tolerance = 0.01, stableValue = 0.05;
            switch (percentOfPP)
            {
                case 25:
                    stableValue = 0.312 - stablevalue_tolerance;  //25% of 1.249 
                    break;
                case 50:
                    stableValue = 0.625 - stablevalue_tolerance; //50% of 1.249
                    break;
                case 75:
                    stableValue = 0.803 - stablevalue_tolerance;
                    break;
                case 100:
                    stableValue = 1.071 - stablevalue_tolerance;
                    break;
                case 0:
                    stableValue = 0.05 - stablevalue_tolerance;
                    break;
            }

            try
            {
               
                // Seven sub-results numbered 1 to 7 are prepared, but only those passed to AddTest
                // appear in the report; testoption_1 is added only when the power transfer phase
                // is missing.
                QITestResult testoption_1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Establish communication with PTx", 1);

                QITestResult tStabilizeLoopControl = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Control Stabilized", 2);
                QITestResult tVerifypowersignalToRemain = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify power signal maintained", 3);
                QITestResult tVerifyPLAresponse = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PLA response", 4);
                QITestResult tVerifyPrect = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PRECT", 5);
                QITestResult tVerifyPrect_received = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Preceived application after Control is stabilized", 6);
                QITestResult tVerifyPLAafter360kHz = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Monitor PLA responses for atleast 1 minute", 7);


                QIPhaseControl phaseData, prev;

                // The power transfer phase found here anchors later lookups through its index: the
                // preceding negotiation phase and any later 360 kHz power-signal phase.
                phaseData = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PTx_Power_Transfer_Phase);

                //verify powersignals received in Negotiation and transitional power transfer phase

                if (phaseData != null)
                {
                    prev = ObjComm.obj_MPPhelper.GetPreviousQIPhase(QIPktData.QIPhaseControl, Phase_Type.PTx_Negotiation_Phase, phaseData.index);
                    //Verify ECAP and negotiated power

                    if (prev != null)
                    {

                        QIMsg ecapNeg = prev.qIMsgs.Find(x => x.msgType == MsgType.MPP_Ecap);

                        if (ecapNeg != null)
                        {
                            // The adjusted amount of power decoded from the negotiation ECAP
                            // packet is the base that the expected rectified power is scaled from.
                            double ecapval = ecapNeg.iMsgElements.GetMsgElement(MsgDecodedEnum.mpp_adjusted_amount_of_power).DecodedVal;
                            // A PowerSignalon_360kHz phase containing an MPP_Xhlf message after
                            // the power transfer phase means the PTx removed the power signal,
                            // which leads to the FAIL branch below; null means the signal stayed
                            // on.
                            QIPhaseControl xpt360_end_of_load = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PTx_PowerSignalon_360kHz_Phase, phaseData.index, 0, MsgType.MPP_Xhlf);
                       
                            if(xpt360_end_of_load==null)
                            {
                                tVerifypowersignalToRemain.UpdateTestResult(TestResult.PASS);
                                tVerifypowersignalToRemain.UpdateTestDesc("PTx does not remove the power signal");
                                testobj.AddTest(tVerifypowersignalToRemain);

                                //verify Control stabilization after Load end
                                AssersionMsg LOadEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Iout_Zero_877);
                                // The Iout_Zero_877 assertion marks the end of the load ramp; a
                                // stabilization counts only if an XCE_Ideal assertion starts
                                // strictly later.
                                if (LOadEnd != null)
                                {
                                    QIMsg XCEXpert360_behaves_before_load = null;
                                    AssersionMsg behaves_after_Load_end = QIPktData.FWassersionMsgs.Find(x => ((x.dStartTime > LOadEnd.dStartTime) && x.msgType == MsgType.XCE_Ideal));

                                    if (behaves_after_Load_end == null)
                                    {
                                        tStabilizeLoopControl.UpdateTestResult(TestResult.Error);
                                        tStabilizeLoopControl.UpdateTestDesc("Control not stabilized after Load ramp, Verify setup and rerun");
                                        testobj.AddTest(tStabilizeLoopControl);

                                        // Returning here leaves the power-signal and stabilization
                                        // subtests already added, and none of the later subtests
                                        // are reported.
                                        return false;
                                    }
                                    tStabilizeLoopControl.UpdateTestResult(TestResult.PASS);


                                    // The XCE packet just before the ideal assertion marks when
                                    // control stabilized. Its start time anchors the stable Prect
                                    // window, the MPP_FOD search and the PLA packet window.
                                    XCEXpert360_behaves_before_load = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(phaseData.qIMsgs, behaves_after_Load_end);

                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tStabilizeLoopControl,
                                                               XCEXpert360_behaves_before_load.GlobalPktIndex,
                                                               XCEXpert360_behaves_before_load.dStartTime,
                                                               XCEXpert360_behaves_before_load.dStopTime, "Control Stabilized at " + XCEXpert360_behaves_before_load.dStartTime.FormatTime(Units.MICRO));
                                    testobj.AddTest(tStabilizeLoopControl);

                                    double StartTime, StopTime, iAvgPrec = 0, iStableStart = 0, iStableDuration = 0;
                                    // The helper returns the average rectified power plus the
                                    // start and duration of the stable window; that window is used
                                    // below to map the Prect result.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(XCEXpert360_behaves_before_load.dStartTime,
                                                            out StartTime, out StopTime, out iAvgPrec,
                                                            out iStableStart, out iStableDuration);
                                    //Verify power signal as per load selected
                                    if (percentOfPP != 0)
                                    {
                                        // The pass threshold is 95 percent of the scaled ECAP
                                        // power. Example: ecapval 10 and percentOfPP 25 give 2.5
                                        // expected and a 2.375 threshold, so 2.4 passes while 2.3
                                        // is recorded as Error rather than FAIL.
                                        double SubTest_ExpectedPrec = ecapval * percentOfPP / 100;
                                        if (iAvgPrec >= (SubTest_ExpectedPrec-SubTest_ExpectedPrec*0.05))
                                            tVerifyPrect.UpdateTestResult(TestResult.PASS);
                                        else
                                            tVerifyPrect.UpdateTestResult(TestResult.Error);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tVerifyPrect,
                                        XCEXpert360_behaves_before_load.GlobalPktIndex, iStableStart, iStableStart + iStableDuration,
                                        " Measured Prect is " + iAvgPrec.ToString("##.###") + "W");
                                        testobj.AddTest(tVerifyPrect);
                                    }
                                    else
                                        tVerifyPrect.UpdateTestResult(TestResult.PASS);

                                    //Verify PRECEIVED 
                                    if (tVerifyPrect.TestResult == TestResult.PASS)
                                    {
                                        // Everything below runs only when Prect passed, which
                                        // includes the percentOfPP 0 case. Otherwise none of the
                                        // PLA, offset or monitoring subtests are reported.
                                        List<QIMsg> msgPLAPackets = new List<QIMsg>();

                                        // Only an MPP_FOD assertion starting after the stabilizing
                                        // XCE packet counts; without one, the offset subtest is
                                        // recorded as Error and validation stops.
                                        AssersionMsg MPP_FOD = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > XCEXpert360_behaves_before_load.dStartTime && x.msgType == MsgType.MPP_FOD);

                                        if (MPP_FOD == null)
                                        {
                                            tVerifyPrect_received.UpdateTestResult(TestResult.Error);
                                            tVerifyPrect_received.UpdateTestDesc("Tester unable to apply offsets");
                                            testobj.AddTest(tVerifyPrect_received);
                                            return false;
                                        }


                                        // PLA packets are taken from the power transfer phase
                                        // only, starting strictly after that assertion. An empty
                                        // list skips the loop, leaves MppFod empty and so leaves
                                        // the offset subtest unreported.
                                        msgPLAPackets = phaseData.qIMsgs.FindAll(x => x.msgType == MsgType.MPP_Pla && x.dStartTime > MPP_FOD.dStartTime);
                                        QIMsg QIMSGPLAResp = null;
                                        List<AssersionMsg> MppFod = new List<AssersionMsg>();

                                        bool bckResponse = false;
                                        double iStepDelayMaxTimingMin, iStepDelayMaxTimingMax, iStepDelayMaxTimingTol;
                                        ObjComm.obj_MPPhelper.getThrottleMeasuringTiming(out iStepDelayMaxTimingMin, out iStepDelayMaxTimingMax, out iStepDelayMaxTimingTol);
                                        for (int i = 0; i < msgPLAPackets.Count; i++)
                                        {
                                            if (tVerifyPrect_received.TestResult == TestResult.NotCertified)
                                            {
                                                // MppFod is refilled with every power-offset
                                                // assertion seen before the current PLA packet, so
                                                // after the loop it holds the offsets from the last
                                                // iteration that ran this branch; the offset check
                                                // further down reads the most recent one.
                                                MppFod = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < msgPLAPackets[i].dStartTime && x.msgType == MsgType.MPP_FOD);
                                                // Recording Error here also stops later refills,
                                                // because the branch above runs only while the
                                                // result is still NotCertified, and it skips the
                                                // offset comparison further down.
                                                if (MppFod.Count == 0)
                                                {
                                                    tVerifyPrect_received.UpdateTestResult(TestResult.Error);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tVerifyPrect_received,
                                                    msgPLAPackets[i], "TPR unable to apply offset");
                                                    testobj.AddTest(tVerifyPrect_received);
                                                }

                                            }
                                            // An ATN response triggers the timing check before
                                            // shutdown, and a NAK sets FAIL and breaks out,
                                            // leaving later PLA packets unexamined. Any other
                                            // response still counts as a response through
                                            // bckResponse.
                                            QIMSGPLAResp = ObjComm.obj_MPPhelper.GetQImessageResponse(phaseData.qIMsgs, msgPLAPackets[i], MsgDecodedEnum.mpp_prop_pla_response_ack_atn);
                                            if (QIMSGPLAResp != null)
                                            {
                                                bckResponse = true;
                                                if (QIMSGPLAResp.msgType == MsgType.MPP_Atn)
                                                {
                                                    ObjComm.obj_MPPhelper.verifyTimingsBeforeShutdown(phaseData.qIMsgs, msgPLAPackets[i], 0.052);
                                                }
                                                else if (QIMSGPLAResp.msgType == MsgType.MPP_Nak)
                                                {
                                                    tVerifyPLAresponse.UpdateTestResult(TestResult.FAIL);
                                                    ModuleHelperTPR.Map_TestResult_Timing(tVerifyPLAresponse, QIMSGPLAResp.dStartTime, QIMSGPLAResp.dStopTime);
                                                    tVerifyPLAresponse.UpdateTestDesc("NAK response observed for PLA packet");
                                                    break;
                                                }
                                            }
                                        }

                                        //Verify PLA packet
                                        if (msgPLAPackets.Count > 0)
                                        {
                                            // The span from the first PLA start to the last PLA
                                            // stop is compared with 60, matching the one-minute
                                            // wording. Example: first start 5.0 and last stop 50.0
                                            // give 45, which is recorded as Error.
                                            if (Math.Abs(msgPLAPackets.Last().dStopTime - msgPLAPackets.First().dStartTime) < 60)
                                            {
                                                tVerifyPLAafter360kHz.UpdateTestResult(TestResult.Error);
                                                tVerifyPLAafter360kHz.UpdateTestDesc("TPR unable to monitor PLA packets for at least 1 minute after stabilizing.");
                                                // QIMSGPLAResp holds the response to the last PLA
                                                // packet examined; when that packet had no response
                                                // the last PLA packet is mapped instead.
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(
                                          tVerifyPLAafter360kHz,
                                        (QIMSGPLAResp ?? msgPLAPackets.Last()).GlobalPktIndex,
                                        msgPLAPackets.First().dStartTime, msgPLAPackets.Last().dStopTime);
                                            }
                                            else
                                            {
                                                tVerifyPLAafter360kHz.UpdateTestResult(TestResult.PASS);
                                                ModuleHelperTPR.Map_TestResult_Timing(tVerifyPLAafter360kHz, msgPLAPackets.First().dStartTime, msgPLAPackets.Last().dStopTime);
                                                tVerifyPLAafter360kHz.UpdateTestDesc("TPR monitored PLA packets for at least 1 minute after stabilizing.");
                                            }
                                        }
                                        else
                                        {
                                            tVerifyPLAafter360kHz.UpdateTestResult(TestResult.Error);
                                            tVerifyPLAafter360kHz.UpdateTestDesc("TPR unable to monitor PLA packets for at least 1 minute.");
                                        }

                                        //PLA response
                                        if (tVerifyPLAresponse.TestResult != TestResult.Error && tVerifyPLAresponse.TestResult != TestResult.FAIL)
                                        {
                                            // This is reached only when no NAK set FAIL.
                                            // bckResponse is true once any PLA packet received a
                                            // response, even if others did not.
                                            if (!bckResponse)
                                            {
                                                tVerifyPLAresponse.UpdateTestResult(TestResult.Error);
                                                tVerifyPLAresponse.UpdateTestDesc("PTx response not observed for PLA packets");
                                            }
                                            else
                                            {
                                                if (msgPLAPackets.Count > 0)
                                                {
                                                    tVerifyPLAresponse.UpdateTestResult(TestResult.PASS);
                                                    tVerifyPLAresponse.UpdateTestDesc("PTx responded with ACK or ATN for PLA packets without Throttling");
                                                }
                                                else
                                                {
                                                    tVerifyPLAresponse.UpdateTestResult(TestResult.Error);
                                                    tVerifyPLAresponse.UpdateTestDesc("PLA packet not found after applying offset");
                                                }

                                            }

                                        }

                                        //Received applied power signal
                                        double expectedOffset = 101;

                                        // The decoded value from the last MppFod assertion must
                                        // equal 101 exactly; the description reports it in mW, so
                                        // a decoded 100 records FAIL.
                                        if (tVerifyPrect_received.TestResult != TestResult.Error)
                                        {
                                            if (MppFod.Count > 0)
                                            {
                                                double ptxValue, ptxProcessingTime;
                                                ObjComm.obj_MPPhelper.getOffsetValue(MppFod.Last(), out ptxValue, out ptxProcessingTime);
                                                if (ptxValue == expectedOffset)
                                                    tVerifyPrect_received.UpdateTestResult(TestResult.PASS);
                                                else
                                                    tVerifyPrect_received.UpdateTestResult(TestResult.FAIL);
                                                // Mapping uses the first PLA in the whole capture
                                                // whose message index follows the offset assertion,
                                                // not only those in the power transfer phase.
                                                var rightalignment = QIPktData.qIMsgs.Find(x => x.iMsgInd > MppFod.Last().iMsgInd && x.msgType == MsgType.MPP_Pla);

                                                if (rightalignment != null)
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(
                                                tVerifyPrect_received,
                                              rightalignment);

                                                tVerifyPrect_received.UpdateTestDesc($"TPR sent PLA Received power {ptxValue}mW offset, Expected offset {expectedOffset}mW");
                                                testobj.AddTest(tVerifyPrect_received);
                                            }
                                        }


                                        //PLA after 360 kHz

                                        if (!(tVerifyPLAafter360kHz.TestResult == TestResult.NotCertified))
                                            testobj.AddTest(tVerifyPLAafter360kHz);

                                        // The PLA response subtest is reported on every path that
                                        // reaches this point, after the offset and monitoring
                                        // subtests.
                                        testobj.AddTest(tVerifyPLAresponse);

                                    }
                                }
                                else
                                {
                                    // No Iout_Zero_877 assertion means the load ramp never
                                    // finished, so stabilization is recorded as Error and nothing
                                    // deeper runs.
                                    tStabilizeLoopControl.UpdateTestResult(TestResult.Error);
                                    tStabilizeLoopControl.UpdateTestDesc("Load ramp was not complete, verify setup and rerun");
                                    testobj.AddTest(tStabilizeLoopControl);
                                }
                            }
                            else
                            {
                                // The FAIL result is mapped to the first message of the 360 kHz
                                // power-signal phase, whose start time is reported as the removal
                                // time.
                                tVerifypowersignalToRemain.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tVerifypowersignalToRemain,
                                xpt360_end_of_load.qIMsgs.First(), "DUT removed the power signal at " + xpt360_end_of_load.qIMsgs.First().dStartTime.FormatTime(Units.MICRO));

                                testobj.AddTest(tVerifypowersignalToRemain);
                            }
                        }
                        else
                        {
                            // Without an ECAP packet there is no negotiated power to scale from,
                            // so the Prect subtest carries the Error.
                            tVerifyPrect.UpdateTestResult(TestResult.Error);
                            tVerifyPrect.UpdateTestDesc("PTx failed to send ECAP packet");
                            testobj.AddTest(tVerifyPrect);
                        }
                    }
                    else
                    {
                        // A missing negotiation phase before the power transfer phase is also
                        // reported through the Prect subtest.
                        tVerifyPrect.UpdateTestResult(TestResult.Error);
                        tVerifyPrect.UpdateTestDesc("PTx failed to enter 360kHz Negotiation phase");
                        testobj.AddTest(tVerifyPrect);
                    }

                }
                else
                {
                    // Without a power transfer phase no other lookup is possible, so only this
                    // first subtest is reported.
                    testoption_1.UpdateTestResult(TestResult.Error);
                    testoption_1.UpdateTestDesc("PTx failed to enter 360kHz Power transfer phase");
                    testobj.AddTest(testoption_1);

                }

            }

            catch (Exception ex)
            {

                // An exception from any step ends validation early. It is logged with the test ID,
                // and subtests already added to testobj remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Serial, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return TCRes;
        }

    }
}
