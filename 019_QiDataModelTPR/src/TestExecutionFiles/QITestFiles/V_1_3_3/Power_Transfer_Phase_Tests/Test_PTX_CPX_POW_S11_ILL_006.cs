/*
 * Runs one conformance case in which the tester loops a single packet whose header byte is the
 * Configuration message type. The case then checks how the BSUT reacts once power transfer has
 * started. ExecuteTestcase must run first: it drives the tester and coil, waits for messages, and
 * appends the capture to qIvalidationhelpers. ValidateTest reads only the first capture and passes
 * it to ValidateSubTest, which adds three numbered sub-results to the case result: the Control
 * Error found, the Configuration timing and count, and the termination. If nothing was captured,
 * ValidateTest marks the whole case TP_FAIL without running any checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using System.Windows.Forms;
using TelroTraTPR;
using QiDataResultsModel;



namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Overrides the three hooks of TCExecutionAbstract for this case and adds AddStatusMsgs, which
    /// feeds the capture wait in ExecuteTestcase.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_ILL_006 : TCExecutionAbstract
    {
        /// <summary>
        /// Start_Service and Stop_Service bracket the run even when the case is not selected, so
        /// the service is stopped on both paths.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool b_status = false;
            ObjComm.Start_Service(testCase.TestId);
            // An unselected case adds no capture, so a later ValidateTest call takes its failure
            // branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The enum value is cast to int because StartTestCase_V_1_3 takes the channel as a
                // number.
                int channel = (int)FrequencyChange.CH5;
                List<QiPacket> iFWPacket = new List<QiPacket>();
                // Builds the only packet in the loop list, using the Configuration message type as
                // its header byte; the payload bytes follow on the next line.
                QiPacket dEScaledRectVoltageMultipleCoilsMaxTst = new QiPacket(5, 0x00, (byte)MsgType.Configuration, 0x00, false, false);
                dEScaledRectVoltageMultipleCoilsMaxTst.payload = new List<byte> { 0x0A, 0x00, 0x00, 0x24, 0x00 };
                // PreambleCount is set to zero on the packet before it is handed to the looping
                // call.
                dEScaledRectVoltageMultipleCoilsMaxTst.PreambleCount = 0;
                iFWPacket.Add(dEScaledRectVoltageMultipleCoilsMaxTst);
                // Clearing the previous case before loading the loop list keeps packets from an
                // earlier case out of this run.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // Starts the tester sending the one-packet list in LOOPING mode.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.LOOPING, iFWPacket);
                // Starts the case on the chosen channel only after the loop list is loaded, so the
                // tester already has its packet when the session begins.
                ObjComm.StartTestCase_V_1_3(channel);
                // Prompts the operator to place the coil and then remove it; both prompts come
                // before the capture wait.
                ObjComm.Pol_UserInteractions(TestAction.CoilOn, CoilType.Center_Pad, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Coil_OFF, CoilType.Center_Pad, true, true, false);
                // Waits up to the three-minute timing parameter for valid messages, showing the
                // operator the status texts from AddStatusMsgs while it waits.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the updated messages in a helper; ValidateTest uses only element 0 of this
                // list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return b_status;
        }

        /// <summary>
        /// Validates only the first capture; any later helpers in the list are ignored.
        /// </summary>
        public override bool ValidateTest()
        {
            bool b_status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                b_status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the case's current result after the sub-results have been added to
                // it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase stored no capture, for example when the case was
                // not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.TP_FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return b_status;

        }

        /// <summary>
        /// Builds sub-results 1 to 3 and attaches only those that are reached; the nested branches
        /// choose which termination check applies. Any exception is logged and the method returns
        /// false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool b_status = false;
            try
            {

                QITestResult qITestCtrlError = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control error packet", 1);
                QITestResult qITestConfig = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration packet", 2);
                QITestResult qITestTTerminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);
                // Looks for a power transfer phase from message index 0; the remaining arguments
                // are passed through unchanged to the helper.
                QIPhaseControl expectedPT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 20, MsgType.CTL);
                if (expectedPT != null)
                {
                    //Control Error
                    QIMsg CtlError = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedPT, MsgType.Control_Error);
                    // The first Control Error in that phase is the time reference for every later
                    // check in this branch.
                    if (CtlError != null)
                    {
                        // Start and end timing are both mapped to the Control Error start time,
                        // because it is a single packet.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestCtrlError, CtlError.GlobalPktIndex, CtlError.dStartTime, CtlError.dStartTime);
                        qITestCtrlError.UpdateTestResult(TestResult.TP_PASS);
                        qITest.AddTest(qITestCtrlError);

                        //Check for configuration packet other than lengint frame
                        QIPhaseControl expectedPCC = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, expectedPT.index, 1, MsgType.CTL);
                        if (expectedPCC != null)
                        {
                            QIMsg Cfg = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedPCC, MsgType.Configuration);
                            if (Cfg != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestConfig, Cfg.GlobalPktIndex, Cfg.dStartTime, Cfg.dStartTime);
                                // Both bounds are exclusive. With CtlError at 100, a Cfg at 105
                                // passes, but a Cfg at 102 or 108 is set to FAIL.
                                if (Cfg.dStartTime < CtlError.dStartTime + 8 && Cfg.dStartTime > CtlError.dStartTime + 2)
                                    qITestConfig.UpdateTestResult(TestResult.TP_PASS);
                                else
                                    qITestConfig.UpdateTestResult(TestResult.FAIL);
                                // Records the observed time next to the window used, so a failure
                                // shows how far outside it fell.
                                qITestConfig.UpdateTestDesc("Tester sent Configuration packet at " + StaticHelpers.FormatTime(Cfg.dStartTime, Units.MILLI) + " Limits[ " + StaticHelpers.FormatTime(CtlError.dStartTime + 2, Units.MILLI) + "~" + StaticHelpers.FormatTime(CtlError.dStartTime + 8, Units.MILLI) + " ]");

                                // Collects every Configuration-type message after the Control
                                // Error up to the first TT. Other message types are skipped, but
                                // they do not end the run.
                                List<QIMsg> ConceqIMsgs = new List<QIMsg>();
                                // Reads from qIvalidationhelpers[0] rather than the parameter;
                                // when ValidateTest calls this method, both are the same capture.
                                foreach (QIMsg msg in qIvalidationhelpers[0].qIMsgs)
                                {
                                    if (msg.dStartTime <= CtlError.dStartTime)
                                        continue;
                                    if (msg.msgType == MsgType.TT)
                                        break;
                                    if (msg.msgType == Cfg.msgType)
                                        ConceqIMsgs.Add(msg);
                                }
                                // Later checks time termination from the last packet in the run,
                                // not the first. When the run is empty Cfg stays the packet found
                                // in the configuration phase.
                                if (ConceqIMsgs.Count > 0)
                                    Cfg = ConceqIMsgs.Last();
                                else
                                    Cfg = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedPCC, MsgType.Configuration);
                                // A second description line that reports how many Configuration
                                // packets the scan collected.
                                qITestConfig.UpdateTestDesc("Tester sent " + ConceqIMsgs.Count + " consecutive CFG packets.");
                                // Checks the spacing of the collected packets against the two
                                // limits given; with an empty list, the helper receives nothing to
                                // compare.
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(qITestConfig, ConceqIMsgs, 5000, 3000);
                                qITest.AddTest(qITestConfig);
                                //T_terminate
                                QIMsg maxIllegalPkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.TT && x.dStartTime > Cfg.dStartTime);

                                // Looks in the tester-side assertion messages for a PWT after the
                                // same reference point.
                                AssersionMsg FWMaxTerminate = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.PWT && x.dStartTime > Cfg.dStartTime);

                                if (maxIllegalPkt != null)
                                {
                                    // A PWT assertion takes precedence: T-terminate is then
                                    // measured from coil voltage, and the TT packet is used only
                                    // when no assertion exists.
                                    if (FWMaxTerminate != null)//for FW
                                    {
                                        ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestTTerminate, FWMaxTerminate, Cfg, testCase.m_MeasurementObj);
                                    }
                                    else
                                        ObjComm.objhelper.GetT_terminate(qITestTTerminate, maxIllegalPkt, Cfg, testCase.m_MeasurementObj);
                                    // Finds the Configuration data packet that comes before the
                                    // TT's message index; its start time is the base for the
                                    // detach limit.
                                    QIMsg cfg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.DATA_PACKETS, 0, maxIllegalPkt.iMsgInd);
                                    // If no earlier Configuration packet exists, the difference is
                                    // null and becomes 0, so the limit check below cannot fail.
                                    // With a TT at 90 and cfg at 20, the difference is 70, which
                                    // exceeds 60 and gives TP_FAIL.
                                    double TimeBwtwnCtrlErrorAndTT = (maxIllegalPkt.dStartTime - cfg?.dStartTime) ?? 0;
                                    double maxTimeBwtwnCtrlErrorAndTT = 60;
                                    if (TimeBwtwnCtrlErrorAndTT > maxTimeBwtwnCtrlErrorAndTT && TimeBwtwnCtrlErrorAndTT != null)
                                    {
                                        qITestTTerminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                        qITestTTerminate.UpdateTestResult(TestResult.TP_FAIL);
                                        if (cfg != null)
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestTTerminate, maxIllegalPkt.GlobalPktIndex, maxIllegalPkt.dStartTime, cfg.dStartTime);
                                    }
                                    // The T-terminate result is added whether or not the limit
                                    // check changed it.
                                    qITest.AddTest(qITestTTerminate);
                                }
                                else
                                {
                                    // No TT after the reference Configuration packet means the
                                    // BSUT kept power on, so termination fails.
                                    qITestTTerminate.UpdateTestDesc("BSUT didn't removed power signal");
                                    qITestTTerminate.UpdateTestResult(TestResult.TP_FAIL);
                                    qITest.AddTest(qITestTTerminate);
                                }
                            }
                            else
                            {
                                //T_terminate
                                CtlError = expectedPT.qIMsgs.Last();
                                // With no Configuration packet in that phase, the last power
                                // transfer message becomes the reference, and termination is
                                // checked in a termination phase at or after it.
                                QIPhaseControl expectedTP = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Termination_phase, expectedPT.index, 1, MsgType.CTL);
                                if (expectedTP != null)
                                {
                                    QIMsg maxTermination = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedTP, MsgType.TT);
                                    // Passes the Specific_Request message length to the
                                    // illegal-packet termination check.
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qITestTTerminate, CtlError, maxTermination, EnumHelper.GetMsgLengthfromEnum(MsgType.Specific_Request));
                                }
                                else
                                {
                                    qITestTTerminate.UpdateTestDesc("BSUT didn't removed power signal");
                                    qITestTTerminate.UpdateTestResult(TestResult.TP_FAIL);
                                }
                                qITest.AddTest(qITestTTerminate);
                            }
                        }
                        else
                        {
                            // Same fallback as when the phase has no Configuration packet: the
                            // last power transfer message is the reference for termination.
                            CtlError = expectedPT.qIMsgs.Last();
                            QIPhaseControl expectedTP = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Termination_phase, expectedPT.index, 1, MsgType.CTL);
                            if (expectedTP != null)
                            {
                                QIMsg maxTermination = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedTP, MsgType.TT);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qITestTTerminate, CtlError, maxTermination, EnumHelper.GetMsgLengthfromEnum(MsgType.Specific_Request));
                            }
                            else
                            {
                                qITestTTerminate.UpdateTestDesc("BSUT didn't removed power signal");
                                qITestTTerminate.UpdateTestResult(TestResult.TP_FAIL);
                            }
                            qITest.AddTest(qITestTTerminate);
                        }
                    }
                    else
                    {
                        // Only sub-result 1 is recorded when no Control Error exists, and
                        // termination is never checked.
                        qITestCtrlError.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        qITestCtrlError.UpdateTestResult(TestResult.TP_FAIL);
                        qITest.AddTest(qITestCtrlError);
                    }
                }
                else
                {
                    // Without a power transfer phase, the failure is reported on the Control Error
                    // sub-result.
                    qITestCtrlError.UpdateTestDesc("BSUT could not enter into power transfer with CFG packet,Verify the setup and re run");
                    qITestCtrlError.UpdateTestResult(TestResult.TP_FAIL);
                    qITest.AddTest(qITestCtrlError);
                }



            }
            catch (Exception ex)
            {
                // Logs under the ValidateTest label; sub-results added before the exception stay
                // on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return b_status;
        }



        /// <summary>
        /// Gives the capture wait two expected items, Control Error first and the Configuration
        /// packet second; the count passed with them is 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusmessageelements = new List<StatusMessageElement>();
            // Element 1 tracks the Control Error, which shows that communication with the BSUT is
            // up.
            StatusMessageElement statusmessagecomm = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.DIGITALPING);
            {
                statusmessagecomm.strReceivedExpData = "Tester establishes Communication with BSUT.";
                statusmessagecomm.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
                statusmessageelements.Add(statusmessagecomm);
            }
            // Element 2 tracks the Configuration packet the tester is looping.
            StatusMessageElement statusmessageelemIDPT = new StatusMessageElement(MsgType.Configuration, false, 2, MsgDecodedEnum.DIGITALPING);
            {
                statusmessageelemIDPT.strReceivedExpData = "Tester sent CFG data packet.";
                statusmessageelemIDPT.strNotreceivedExpData = "Tester yet to send CFG data packet, please adjust the coil!";
                statusmessageelements.Add(statusmessageelemIDPT);
            }
            return new StatusMessage(statusmessageelements, 2);
        }
    }
}
