/*
 * Runs one conformance case in which the tester loops a single packet typed WPID_MSB and then
 * checks how the BSUT reacts during power transfer. ExecuteTestcase drives the tester and coil and
 * stores the capture; ValidateTest passes the first capture to ValidateSubTest. ValidateSubTest
 * records three sub-results: the Control Error found, the WPID packet, and the termination. The
 * WPID result combines a timing window, a count of consecutive packets, and a check that the
 * decoded length and CRC fields equal fixed values. If no capture was stored, the case is marked
 * TP_FAIL without checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordeLix;
using AppFrameWork;
using System.Windows.Forms;
using TelroTraTPR;
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Overrides the three hooks of TCExecutionAbstract for this case, with AddStatusMsgs supplying
    /// the operator prompts used while waiting for messages.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_ILL_007 : TCExecutionAbstract
    {
        /// <summary>
        /// Start_Service and Stop_Service run whether or not the case is selected; only a selected
        /// case adds a capture.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool b_status = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                int channel = (int)FrequencyChange.CH5;
                List<QiPacket> iFWPacket = new List<QiPacket>();
                // The single looped packet uses WPID_MSB as its header byte; its five payload
                // bytes are set on the next line.
                QiPacket dEScaledRectVoltageMultipleCoilsMaxTst = new QiPacket(5, 0x00, (byte)MsgType.WPID_MSB, 0x00, false, false);
                dEScaledRectVoltageMultipleCoilsMaxTst.payload = new List<byte> { 0x23, 0x8E, 0xA1, 0x53, 0xC6 };
                dEScaledRectVoltageMultipleCoilsMaxTst.PreambleCount = 0;
                iFWPacket.Add(dEScaledRectVoltageMultipleCoilsMaxTst);
                // Clears earlier case state before loading this loop list, then starts the tester
                // looping it in LOOPING mode.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.LOOPING, iFWPacket);
                // The session starts on channel CH5 after the loop list is in place, and the
                // operator then places and removes the coil.
                ObjComm.StartTestCase_V_1_3(channel);
                ObjComm.Pol_UserInteractions(TestAction.CoilOn, CoilType.Center_Pad, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Coil_OFF, CoilType.Center_Pad, true, true, false);
                // Waits up to the three-minute timing parameter, prompting with the two items from
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only element 0 of this list is read during validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return b_status;
        }

        /// <summary>
        /// Runs the checks on the first capture, or fails the case with a re-run message when none
        /// exists.
        /// </summary>
        public override bool ValidateTest()
        {
            bool b_status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                b_status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the case's current result after ValidateSubTest has added its
                // sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TP_FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return b_status;

        }

        /// <summary>
        /// Builds and attaches three sub-results; the branch taken depends on which phases and
        /// packets the capture contains. Exceptions are logged and the method returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool b_status = false;
            try
            {

                QITestResult qITestCtrlError = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", 1);
                QITestResult qITestWPID = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify WPID packet", 2);
                QITestResult qITestTTerminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);
                // Looks for a power transfer phase starting at message index 0, passing the
                // remaining arguments unchanged to the helper.
                QIPhaseControl expectedPT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 20, MsgType.CTL);
                if (expectedPT != null)
                {
                    //Control Error
                    QIMsg CtlError = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedPT, MsgType.Control_Error);
                    // The first Control Error in the phase is the reference time for the WPID
                    // window and the consecutive-packet scan.
                    if (CtlError != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestCtrlError, CtlError.GlobalPktIndex, CtlError.dStartTime, CtlError.dStartTime);
                        qITestCtrlError.UpdateTestResult(TestResult.TP_PASS);
                        qITest.AddTest(qITestCtrlError);
                        //Check for WPID packet 

                        QIPhaseControl expectedPCC = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_Control_Phase, expectedPT.index, 1, MsgType.CTL);
                        if (expectedPCC != null)
                        {
                            QIMsg WPID = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedPCC, MsgType.WPID_MSB);
                            if (WPID != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestWPID, WPID.GlobalPktIndex, WPID.dStartTime, WPID.dStartTime);
                                // Both bounds are exclusive. With CtlError at 50, a WPID at 53
                                // passes, but a WPID at 52 or 58 is set to FAIL.
                                if (WPID.dStartTime < CtlError.dStartTime + 8 && WPID.dStartTime > CtlError.dStartTime + 2)
                                    qITestWPID.UpdateTestResult(TestResult.TP_PASS);
                                else
                                    qITestWPID.UpdateTestResult(TestResult.FAIL);
                                // Records the observed time together with the window it was
                                // checked against.
                                qITestWPID.UpdateTestDesc("Tester sent WPID packet at " + StaticHelpers.FormatTime(WPID.dStartTime, Units.MILLI) + " Limits[ " + StaticHelpers.FormatTime(CtlError.dStartTime + 2, Units.MILLI) + "~" + StaticHelpers.FormatTime(CtlError.dStartTime + 8, Units.MILLI) + " ]");

                                // Collects every WPID_MSB-type message after the Control Error
                                // until the first TT; messages of other types are passed over
                                // without ending the scan.
                                List<QIMsg> ConceqIMsgs = new List<QIMsg>();
                                foreach (QIMsg msg in qIvalidationhelpers[0].qIMsgs)
                                {
                                    if (msg.dStartTime <= CtlError.dStartTime)
                                        continue;
                                    if (msg.msgType == MsgType.TT)
                                        break;
                                    if (msg.msgType == WPID.msgType)
                                        ConceqIMsgs.Add(msg);
                                }
                                // The last collected packet becomes the reference for the contents
                                // check and for termination; with none collected, the phase's own
                                // WPID is fetched again.
                                if (ConceqIMsgs.Count > 0)
                                    WPID = ConceqIMsgs.Last();
                                else
                                    WPID = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedPCC, MsgType.WPID_MSB);
                                qITestWPID.UpdateTestDesc("Tester sent " + ConceqIMsgs.Count + " consecutive WPID/hi packets.");
                                // Checks the spacing of the collected packets against the two
                                // limits given.
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(qITestWPID, ConceqIMsgs, 5000, 3000);
                                // When no WPID packet was gathered, WPID is still the one found in
                                // the power control phase.
                                var ElementLen = ObjComm.objhelper.GetQIdecodedElement(WPID.iMsgElements, MsgDecodedEnum.LENGTHY);
                                var ElementCRC = ObjComm.objhelper.GetQIdecodedElement(WPID.iMsgElements, MsgDecodedEnum.CRC);
                                // The non-short-circuit & evaluates both comparisons; the result
                                // is TP_PASS only when both fields equal their fixed values.
                                if ((ElementLen.ParamValue == 2330273) & (ElementCRC.ParamValue == 21446))
                                {
                                    // A timing failure set above is kept; matching contents do not
                                    // turn it into a pass.
                                    qITestWPID.UpdateTestResult(TestResult.TP_PASS);
                                    // Writes the decoded values as hexadecimal, in the same format
                                    // on both branches, so a mismatch can be compared by eye.
                                    qITestWPID.UpdateTestDesc("Tester sent WPID data packet is 0x" + ElementLen.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(WPID.dStartTime, Units.MILLI));
                                    qITestWPID.UpdateTestDesc("Tester sent WPID packet With CRC value 0x" + ElementCRC.ParamValue.ToString("X"));
                                }
                                else
                                {
                                    // A contents mismatch sets TP_FAIL even when the timing window
                                    // passed.
                                    qITestWPID.UpdateTestResult(TestResult.TP_FAIL);
                                    qITestWPID.UpdateTestDesc("Tester sent WPID data packet is 0x" + ElementLen.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(WPID.dStartTime, Units.MILLI));
                                    qITestWPID.UpdateTestDesc("Tester sent WPID packet With CRC value 0x" + ElementCRC.ParamValue.ToString("X"));
                                }
                                qITest.AddTest(qITestWPID);
                                //T_terminate
                                QIMsg maxIllegalPkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.TT && x.dStartTime > WPID.dStartTime);
                                // A PWT assertion after the same reference point switches the
                                // T-terminate measurement to coil voltage.
                                AssersionMsg FWMaxTerminate = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.PWT && x.dStartTime > WPID.dStartTime);
                                if (maxIllegalPkt != null)
                                {
                                    // The assertion takes precedence; GetT_terminate uses the TT
                                    // packet only when no assertion was found.
                                    if (FWMaxTerminate != null)//for FW
                                    {
                                        ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestTTerminate, FWMaxTerminate, WPID, testCase.m_MeasurementObj);
                                    }
                                    else
                                        ObjComm.objhelper.GetT_terminate(qITestTTerminate, maxIllegalPkt, WPID, testCase.m_MeasurementObj);
                                    // The detach limit is measured from the Configuration data
                                    // packet before the TT, not from the WPID, so it matches the
                                    // description text below.
                                    QIMsg cfg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.DATA_PACKETS, 0, maxIllegalPkt.iMsgInd);
                                    // A missing Configuration packet makes the difference null and
                                    // therefore 0, so the 60 limit is not exceeded. With a TT at
                                    // 130 and cfg at 40, the difference is 90, which fails.
                                    double TimeBwtwnCtrlErrorAndTT = (maxIllegalPkt.dStartTime - cfg?.dStartTime) ?? 0;
                                    double maxTimeBwtwnCtrlErrorAndTT = 60;
                                    if (TimeBwtwnCtrlErrorAndTT > maxTimeBwtwnCtrlErrorAndTT && TimeBwtwnCtrlErrorAndTT != null)
                                    {
                                        qITestTTerminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                        qITestTTerminate.UpdateTestResult(TestResult.TP_FAIL);
                                        if (cfg != null)
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestTTerminate, maxIllegalPkt.GlobalPktIndex, maxIllegalPkt.dStartTime, cfg.dStartTime);
                                    }
                                    // The T-terminate result is added after the limit check,
                                    // whatever its outcome.
                                    qITest.AddTest(qITestTTerminate);
                                }
                                else
                                {
                                    // No TT after the reference WPID means the BSUT kept power on.
                                    qITestTTerminate.UpdateTestDesc("BSUT didn't removed power signal");
                                    qITestTTerminate.UpdateTestResult(TestResult.TP_FAIL);
                                    qITest.AddTest(qITestTTerminate);
                                }
                            }
                            else
                            {
                                //T_terminate
                                CtlError = expectedPT.qIMsgs.Last();
                                // With no WPID in the power control phase, the last power transfer
                                // message is the reference, and a termination phase at or after it
                                // is searched.
                                QIPhaseControl expectedTP = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Termination_phase, expectedPT.index, 1, MsgType.CTL);
                                if (expectedTP != null)
                                {
                                    QIMsg maxTermination = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedTP, MsgType.TT);
                                    // Passes the WPID_LO message length to the illegal-packet
                                    // termination check, where the Configuration case passes the
                                    // Specific_Request length.
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qITestTTerminate, CtlError, maxTermination, EnumHelper.GetMsgLengthfromEnum(MsgType.WPID_LO));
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
                            // Same termination fallback for when no power control phase follows
                            // the power transfer phase.
                            CtlError = expectedPT.qIMsgs.Last();
                            QIPhaseControl expectedTP = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Termination_phase, expectedPT.index, 1, MsgType.CTL);
                            if (expectedTP != null)
                            {
                                QIMsg maxTermination = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedTP, MsgType.TT);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qITestTTerminate, CtlError, maxTermination, EnumHelper.GetMsgLengthfromEnum(MsgType.WPID_LO));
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
                        // A missing Control Error records only sub-result 1, so neither the WPID
                        // nor termination is checked.
                        qITestCtrlError.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        qITestCtrlError.UpdateTestResult(TestResult.TP_FAIL);
                        qITest.AddTest(qITestCtrlError);
                    }
                }
                else
                {
                    // Without a power transfer phase, the failure is attached to the Control Error
                    // sub-result.
                    qITestCtrlError.UpdateTestDesc("BSUT could not enter into Power Transfer phase with WPID/hi,Verify the setup and re run");
                    qITestCtrlError.UpdateTestResult(TestResult.TP_FAIL);
                    qITest.AddTest(qITestCtrlError);
                }



            }
            catch (Exception ex)
            {
                // Sub-results added before an exception remain on qITest; only the log records the
                // error.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return b_status;
        }



        /// <summary>
        /// Supplies two expected items for the capture wait: the Control Error, then the WPID_MSB
        /// packet; the count passed with them is 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusmessageelements = new List<StatusMessageElement>();
            StatusMessageElement statusmessagecomm = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.DIGITALPING);
            {
                statusmessagecomm.strReceivedExpData = "Tester establishes Communication with BSUT.";
                statusmessagecomm.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
                statusmessageelements.Add(statusmessagecomm);
            }
            // Element 2 tracks the looped WPID_MSB packet, and its texts ask the operator to
            // adjust the coil until it is seen.
            StatusMessageElement statusmessageelemIDPT = new StatusMessageElement(MsgType.WPID_MSB, false, 2, MsgDecodedEnum.DIGITALPING);
            {
                statusmessageelemIDPT.strReceivedExpData = "Tester sent WPID/hi data packet.";
                statusmessageelemIDPT.strNotreceivedExpData = "Tester yet to send WPID/hi data packet, please adjust the coil!";
                statusmessageelements.Add(statusmessageelemIDPT);
            }
            return new StatusMessage(statusmessageelements, 2);
        }
    }
}
