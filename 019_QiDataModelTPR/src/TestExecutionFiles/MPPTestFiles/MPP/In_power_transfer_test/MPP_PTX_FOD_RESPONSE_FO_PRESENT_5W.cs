/*
 * Runs an MPP foreign-object response case on a P105 coil. The operator places a reference foreign
 * object and spacer, the tester ramps the load, and validation checks how the transmitter answers
 * the id_msg091e packets that follow. ExecuteTestcase prompts the operator, runs the capture,
 * stores in Is_testInconclusive_exec whether the run ended inconclusive, and adds one
 * QIvalidationhelper. ValidateTest must run after that: it skips validation when the flag is set
 * and marks the case inconclusive when nothing was captured. ValidateSubTest then takes one of two
 * branches depending on whether a ping phase with an id_msg_0fe2 packet follows power transfer:
 * with no such phase it checks the responses, the Vrect drop below 1 V and the new safe power
 * level, and with one it checks that shutdown came within 8.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

using QiDataResultsModel;
using AppFrameWork;
using QiDataModelTPR;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;
using System.Security.Policy;
using static System.Windows.Forms.LinkLabel;
using Microsoft.AspNetCore.Http;
using System.Xml.XPath;
using static System.Net.Mime.MediaTypeNames;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.In_power_transfer_test
{
    public class MPP_PTX_FOD_RESPONSE_FO_PRESENT_5W : TCExecutionAbstract
    {

        /// <summary>
        /// Only ExecuteTestcase sets this flag and only ValidateTest reads it, so the two must run
        /// in that order on the same instance. Nothing in the class resets it to false.
        /// </summary>
        bool Is_testInconclusive_exec = false;

        // Test methods 
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        { 
            bool bRetVal = false;

            ObjComm.Start_Service(testCase.TestId);
            // An unselected case adds no helper, so ValidateTest reports the case inconclusive
            // because messages are missing.
            if (testCase.TestResultObject.m_IsSelected == true)
            {

                CoilType ptype = CoilType.P105;


                // Turns on the maximum temperature value in the real-time data manager before the
                // case starts.
                AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

                // The dialog waits for OK, so the operator finishes the physical setup before
                // startTestCase_MPP runs.
                AppFrameWork.FWAppObj.FWHost.ShowMessage("Before-Start Preparation Steps: \r\n1. Power off PTx \r\n2. Power on PTx with its surface clear from TPR or RFO#MPP.\r\n3. Lower the FO holder onto the PTx and Place Spacer thickness of z = 0.5 mm onto RFO[1] \r\nNote : Since RFO(1.5mm)\r\n               RFO should be placed 45 mm away from the center  ", AppFrameWork.FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                // Starts the case in the In_FO_Response_FO_Present phase with the P105 coil type.
                ObjComm.startTestCase_MPP(5, ptype, MPP_TestCase_Phase.In_FO_Response_FO_Present, true, true, null, 1, 0, false, false);

               
                ObjComm.Pol_UserInteractions(TestAction.Removing, CoilType.P9Receiver, true, true, true);

                ObjComm.Pol_UserInteractions(TestAction.Enuming, ptype, true, true, true);

                // A second dialog that waits for OK, and the PTx is placed only after OK so that
                // the wait below covers the whole session.
                AppFrameWork.FWAppObj.FWHost.ShowMessage("Please click OK, and then place the PTx on the TPR.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                // The case result is read right after this wait, and if it is inconclusive,
                // validation is skipped later.
                ObjComm.waitforvalidMsgs1_10_2_4(10, 300, testCase, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                if (testCase.TestResultObject.TestResult == TestResult.INCONCLUSIVE)
                    Is_testInconclusive_exec = true;
                // Messages are stored even after an inconclusive run, so the list is not empty and
                // ValidateTest does not overwrite the result with the missing-messages text.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Generic, ptype));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;

        }


        public override bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // An inconclusive capture keeps the result and description it already has.
                if(!Is_testInconclusive_exec)
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bRetVal;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bRetVal = false;
            try
            {
                QITestResult test = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Establish communication with PTx", 1);
                QITestResult test_loadvalue = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Load Ramp upto max power Capability of the PTx", 6);
                QITestResult test_plao_at5w = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PLAP response", 2);
                QITestResult test_shutdown = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTx Disconnects power delivery", 3);
                QITestResult test_vrectatNewsafePower = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify VSafe after NAK response", 4);
                QITestResult test_plativrectrop = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTx power throttling after NAK response", 5);

                // Searches for the power transfer phase that holds an XCE packet, and a null
                // result reports only the communication sub-result.
                QIPhaseControl phase_360PT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.tag_PowerTransfer, 0, 0, MsgType.id_msg_XCE, 0);
                if (phase_360PT != null)
                {
                    // Looks for the calibration phase before that power transfer phase by its
                    // index, and without it the load sub-result carries the failure to reach
                    // negotiation.
                    QIPhaseControl phase_210PT = ObjComm.obj_MPPhelper.GetPreviousQIPhase(QIPktData.QIPhaseControl, Phase_Type.tag_CalibrationPhase, phase_360PT.index);
                    if (phase_210PT != null)
                    {
                        // A missing id_msg_5b90 packet in the calibration phase ends validation
                        // with the ECAP description.
                        QIMsg msgspt360Cl = phase_210PT.qIMsgs.Find(x => x.msgType == MsgType.id_msg_5b90);

                        if (msgspt360Cl != null)
                        {
                            double d360Cl = msgspt360Cl.iMsgElements.GetMsgElement(MsgDecodedEnum.GP_Index).DecodedVal;

                            // A time-based search for the first Load_Ramp_End assertion later than
                            // the first packet of the power transfer phase.
                            AssersionMsg msgLoad_rampEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == AppFrameWork.MsgType.Load_Ramp_End && x.dStartTime > phase_360PT.qIMsgs.First().dStartTime);
                            if (msgLoad_rampEnd != null)
                            {
                                // Without an xcevIdeal assertion after the ramp end, the method
                                // returns early, so no throttling or shutdown checks run.
                                var XCE_Ideal = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > msgLoad_rampEnd.dStartTime && x.msgType == AppFrameWork.MsgType.id_assertion_xcevIdeal);
                                if (XCE_Ideal == null)
                                {
                                    test_loadvalue.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    test_loadvalue.UpdateTestDesc("Control not stabilized after Load ramp, Verify setup and rerun");
                                    testobj.AddTest(test_loadvalue);
                                    return bRetVal;
                                }

                                // Takes the last XCE packet of the phase that starts before the
                                // settled assertion, and the stable rectified values are read at
                                // its start time.
                                QIMsg msg = phase_360PT.qIMsgs.FindAll(x => x.msgType == MsgType.id_msg_XCE && x.dStartTime < XCE_Ideal.dStartTime).Last();
                                double VoutLowesetlimit, Vrect, Vout = 0, Iout = 0, Psw = 0;

                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(msg.dStartTime, out Vrect, out VoutLowesetlimit, out Vout, out Iout, out Psw);

                                double v360_mid, v_max360_mid;
                                v360_mid = -1;
                                v_max360_mid = -1;
                                // Gets the lower and upper Vrect limits for 12, and the out values
                                // replace the -1 initial values.
                                ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(12, out v360_mid, out v_max360_mid);
                                // Rounding to three decimals happens before the range check, so
                                // 11.99951 becomes 12.000 and is compared as that.
                                Vrect = Math.Round(Vrect, 3);
                                // An out-of-range value gives inconclusive, not fail. Both
                                // outcomes write the same mapping and description, with the
                                // reported time 8 ms before the XCE start.
                                if (Vrect >= v360_mid && Vrect <= v_max360_mid)
                                {
                                    test_loadvalue.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test_loadvalue, msg.GlobalPktIndex, Iout, Iout + Psw, $"Measured Vrect is {Vrect.ToString("##.###")}V at {StaticHelpers.FormatTime(msg.dStartTime - 8 * 0.001, Units.MILLI)}");
                                }
                                else
                                {
                                    test_loadvalue.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test_loadvalue, msg.GlobalPktIndex, Iout, Iout + Psw, $"Measured Vrect is {Vrect.ToString("##.###")}V at {StaticHelpers.FormatTime(msg.dStartTime - 8 * 0.001, Units.MILLI)}");
                                }
                                testobj.AddTest(test_loadvalue);

                                double VoutMeasured, IoutMeasured, PSwMeasured, TimingMeasured;
                                VoutMeasured = -1;
                                TimingMeasured = -1;

                                double NakFirstDetectionTime, NakLastStableTime;
                                NakFirstDetectionTime = -1;
                                NakLastStableTime = -1;

                                // Collects every id_msg091e packet in the phase after the ramp
                                // end, in list order, which the loop follows. An empty list gives
                                // an inconclusive PLA result.
                                List<QIMsg> fop = phase_360PT.qIMsgs.FindAll(x => x.dStartTime > msgLoad_rampEnd.dStartTime && x.msgType == MsgType.id_msg091e);

                                if (fop.Count > 0)
                                {
                                    QIPhaseControl phase_pla = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.tag_PingPhase, phase_360PT.index, 0, MsgType.id_msg_0fe2);
                                    if (phase_pla == null)
                                    {
                                        // let becomes true on the first id_msg_ab08 response and
                                        // max on the first id_msg_ab07 response after it, and
                                        // together they decide which results are added after the
                                        // loop.
                                        bool let = false;
                                        bool max = false;
                                        double AllStepByDuration = 0;
                                        double IncBy5Duration = 0;
                                        // Holds the largest drop seen while throttling has not
                                        // failed, and because it starts at -1 only a drop above -1
                                        // V replaces it.
                                        double maxTPRVrectObserved = -1;
                                        QIMsg maxdrop_la_msgResp = null;
                                        QIMsg maxdrop_la_fop = null;

                                        double differnceRect = -1;

                                        // The iMsgInd of the phase's last message, and an ab08
                                        // response at or after this index is not counted.
                                        int index = phase_360PT.qIMsgs.LastOrDefault().iMsgInd;
                                        QIMsg newSafePower = null;

                                        QIMsg nakPLA = null;
                                        for (int i = 0; i < fop.Count; i++)
                                        {

                                            // Reads stable values at this packet's stop time with
                                            // 24 ms and 3 ms arguments, and VoutMeasured is the
                                            // earlier sample in the drop calculation.
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(fop[i].dStopTime, 24 * 0.001, 3 * 0.001, out VoutMeasured, out IoutMeasured, out PSwMeasured);
                                            // Finds the response to this packet by
                                            // TSTmId_Response, and a packet with no response is
                                            // skipped.
                                            QIMsg msgResp = ObjComm.obj_MPPhelper.GetQImessageResponse(phase_360PT.qIMsgs, fop[i], MsgDecodedEnum.TSTmId_Response);

                                            if (msgResp != null)
                                            {
                                                // A second reading with a 47 ms argument, where
                                                // TimingMeasured, the first out value, is the later
                                                // sample in the drop calculation.
                                                ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(fop[i].dStopTime, 47 * 0.001, 3 * 0.001, out TimingMeasured, out NakLastStableTime, out NakFirstDetectionTime);
                                                if (msgResp.msgType == MsgType.id_msg_ab08 && msgResp.iMsgInd < index)
                                                {
                                                    let = true;

                                                    // The first ab08 packet becomes nakPLA, the lower
                                                    // bound for the new safe power search.
                                                    if (nakPLA == null)
                                                    {
                                                        nakPLA = fop[i];
                                                    }

                                                    
                                                    // After throttling has failed, later drops are no
                                                    // longer tracked, so the failure mapping stays on
                                                    // the first packet that broke the limit.
                                                    if (test_plativrectrop.TestResult != TestResult.FAIL)
                                                    {
                                                        maxdrop_la_msgResp = msgResp;

                                                        // The drop is the earlier reading minus the later
                                                        // one. For example, 12.0 V then 11.2 V gives 0.8 V,
                                                        // which is tracked as the maximum, while 12.0 V then
                                                        // 10.9 V gives 1.1 V and fails.
                                                        differnceRect = (VoutMeasured - TimingMeasured);

                                                        if (maxTPRVrectObserved < differnceRect)
                                                        {
                                                            maxTPRVrectObserved = differnceRect;
                                                            maxdrop_la_fop = fop[i];
                                                        }

                                                        if (VoutMeasured - TimingMeasured >= 1)
                                                        {
                                                            test_plativrectrop.UpdateTestResult(TestResult.FAIL);

                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test_plativrectrop, msgResp.GlobalPktIndex, fop[i].dStopTime + 0.024, fop[i].dStopTime + 0.047, $"Measured Vrectdrop is {Math.Abs(VoutMeasured - TimingMeasured).ToString("##.###")}V, Limit : Vrect drop < 1V");
                                                            testobj.AddTest(test_plativrectrop);
                                                            // Records the failing drop as an FOP_Vrect_drop
                                                            // measurement, with the 24 ms mark as its time text.
                                                            ObjComm.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.FOP_Vrect_drop, (fop[i].dStopTime + 0.024).ToString(), differnceRect, Measurement_Unit.Voltage, Measurement_Unit_Prefix.m));
                                                        }
                                                    }
                                                }
                                                else if (msgResp.msgType == MsgType.id_msg_ab07 && let)
                                                {
                                                    // An ab07 response counts only after an ab08 has
                                                    // been seen, and the first one decides the safe
                                                    // power result and ends the loop.
                                                    max = true;
                                                    // Finds the last id_msg_5b90 packet that lies
                                                    // strictly between the first ab08 packet and this
                                                    // ab07 response.
                                                    newSafePower = phase_360PT.qIMsgs.FindLast(x => x.iMsgInd > nakPLA.iMsgInd && x.msgType == MsgType.id_msg_5b90 && x.iMsgInd < msgResp.iMsgInd);
                                                    if (newSafePower != null)
                                                    {
                                                        // Finds the last id_msg_0001 packet anywhere after
                                                        // that 5b90 packet in the phase, and finding one
                                                        // passes the check with a mapping that spans both
                                                        // start times.
                                                        var loadBalance = phase_360PT.qIMsgs.FindLast(x => x.iMsgInd > newSafePower.iMsgInd && x.msgType == MsgType.id_msg_0001);
                                                        if (loadBalance != null)
                                                        {
                                                            bool t1 = false;
                                                            double timeL = Math.Abs(nakPLA.dStopTime - fop[i].dStopTime);
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test_vrectatNewsafePower, newSafePower.GlobalPktIndex, newSafePower.dStartTime, loadBalance.dStartTime, $"New safe power level reached at {StaticHelpers.FormatTime(loadBalance.dStartTime, Units.MICRO)}");
                                                            test_vrectatNewsafePower.UpdateTestResult(TestResult.PASS);
                                                        }
                                                        else
                                                        {
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test_vrectatNewsafePower, newSafePower.GlobalPktIndex, msgResp.dStartTime, newSafePower.dStopTime, $"New safe power level not reached");
                                                            test_vrectatNewsafePower.UpdateTestResult(TestResult.FAIL);
                                                        }

                                                    }
                                                    else
                                                    {
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test_vrectatNewsafePower, msgResp, $"New safe power level not reached {StaticHelpers.FormatTime(msgResp.dStartTime, Units.MICRO)}");
                                                        test_vrectatNewsafePower.UpdateTestResult(TestResult.FAIL);
                                                    }

                                                    testobj.AddTest(test_vrectatNewsafePower);
                                                    break;
                                                }
                                            }
                                        }

                                        // If an ab08 appeared with no ab07 after it, safe power
                                        // fails, and if no ab08 appeared at all, the PLA response
                                        // check fails instead.
                                        if (let)
                                        {
                                            if (!max)
                                            {
                                                test_vrectatNewsafePower.UpdateTestDesc("New safe power was not reached after NAK response");
                                                test_vrectatNewsafePower.UpdateTestResult(TestResult.FAIL);
                                                testobj.AddTest(test_vrectatNewsafePower);
                                            }
                                            // Throttling passes when no drop reached 1 V, and the
                                            // result is added here only when it was not already
                                            // added as failed.
                                            if (test_plativrectrop.TestResult != TestResult.FAIL)
                                            {
                                                test_plativrectrop.UpdateTestResult(TestResult.PASS);

                                                // A value above -1 means a drop was recorded, so the
                                                // mapping uses that response packet and the 24 ms to
                                                // 47 ms window; otherwise the result is
                                                // inconclusive.
                                                if (maxTPRVrectObserved > -1)
                                                {
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test_plativrectrop, maxdrop_la_msgResp.GlobalPktIndex, maxdrop_la_fop.dStopTime + 0.024, maxdrop_la_fop.dStopTime + 0.047, $"During PTx power throttling, maximum TPR Vrect drop is {maxTPRVrectObserved} V, Limit < 1V");
                                                }
                                                else
                                                {
                                                    test_plativrectrop.UpdateTestDesc("No PTx power throttling, maximum TPR Vrect drop always < 1V");
                                                    test_plativrectrop.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                }
                                                testobj.AddTest(test_plativrectrop);

                                            }
                                        }
                                        else
                                        {
                                            test_plao_at5w.UpdateTestResult(TestResult.FAIL);
                                            test_plao_at5w.UpdateTestDesc("PTx failed to detect RFO(NAK not observed after RFO insertion)");
                                            testobj.AddTest(test_plao_at5w);
                                        }
                                    }
                                    else
                                    {
                                        // The first assertion with the Get_Fo action marks where
                                        // the foreign object was placed, and shutdown time is
                                        // measured from its stop time.
                                        var rfoPlacement = QIPktData.FWassersionMsgs.Find(x => x.testAction == TestAction.Get_Fo);
                                        if (rfoPlacement != null)
                                        {
                                            var plaAfterFO = phase_pla.qIMsgs.Find(x => x.msgType == MsgType.id_msg_0fe2);
                                            // The gap between the stop of the ping phase's first
                                            // id_msg_0fe2 packet and the stop of the placement
                                            // assertion. A gap of 8 or less passes, so 5.2 passes
                                            // and 9.1 fails.
                                            double diffShutdown = Math.Abs(plaAfterFO.dStopTime - rfoPlacement.dStopTime);
                                            test_shutdown.UpdateTestResult(diffShutdown <= 8 ? TestResult.PASS : TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test_shutdown, plaAfterFO.GlobalPktIndex, rfoPlacement.dStopTime, plaAfterFO.dStopTime, $"PTx took {StaticHelpers.FormatTime(diffShutdown, Units.MILLI)} to Shutdown, after receving NAK response for PLA, Limit: 8Sec");
                                            testobj.AddTest(test_shutdown);
                                        }
                                        else
                                        {
                                            // A ping phase with no placement assertion is reported
                                            // as inconclusive.
                                            test_shutdown.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            test_shutdown.UpdateTestDesc("Observed shutdown without RFO adjustment. Verify setup and rerun.");
                                            testobj.AddTest(test_shutdown);
                                        }

                                    }

                                }
                                else
                                {
                                    test_plao_at5w.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    test_plao_at5w.UpdateTestDesc("PTx detached before sending PLA packets.");
                                    testobj.AddTest(test_plao_at5w);
                                }
                            }
                            else
                            {
                                test_loadvalue.UpdateTestResult(TestResult.INCONCLUSIVE);
                                test_loadvalue.UpdateTestDesc("Tester unable to ramp upto Target Load, verify setup and rerun");
                                testobj.AddTest(test_loadvalue);
                            }

                        }
                        else
                        {
                            test_loadvalue.UpdateTestResult(TestResult.INCONCLUSIVE);
                            test_loadvalue.UpdateTestDesc("Tester unable to send ECAP packet");
                            testobj.AddTest(test_loadvalue);
                        }
                    }
                    else
                    {
                        test_loadvalue.UpdateTestResult(TestResult.INCONCLUSIVE);
                        test_loadvalue.UpdateTestDesc("PTx failed to enter 360kHz Negotiation phase");
                        testobj.AddTest(test_loadvalue);
                    }
                }
                else
                {
                    test.UpdateTestResult(TestResult.INCONCLUSIVE);
                    test.UpdateTestDesc("PTx failed to enter 360kHz Power Transfer Phase, verify setup and rerun");
                    testobj.AddTest(test);
                }

            }
            catch (Exception ex)
            {
                // An exception ends the remaining checks, while sub-results already added stay in
                // place and the error is logged with the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return bRetVal;

        }

    }
}
