/*
 * Runs a connected-load power-control check in which the tester sends a Control Error of -60
 * between Control Error 0 packets, and the code judges the rectified voltage that follows.
 * ExecuteTestcase starts the capture service, sets up the load and TPR, waits for transfer-phase
 * traffic, and stores the captured messages as one QIvalidationhelper. ValidateTest passes the
 * first helper to ValidateSubTest. ValidateSubTest finds the transfer phase that holds the -60
 * packet, checks the ping and identification/configuration phases before it, and then samples the
 * voltage channel at fixed offsets after that packet. Each check becomes a QITestResult added to
 * the case's result object, and the voltages are also stored as measurements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    /// <summary>
    /// Overrides the TCExecutionAbstract steps; state passes through the inherited ObjComm,
    /// testCase and qIvalidationhelpers members rather than through return values.
    /// </summary>
    class Power_Control_20b : TCExecutionAbstract
    {
        /// <summary>
        /// This does nothing, and PreValidationCheck always returns true, so neither hook blocks
        /// execution or validation.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Stop_Service runs whether or not the case is selected, so each Start_Service call is
        /// paired with a stop. An unselected case adds no helper here. The returned flag stays
        /// false; outcomes are read later from qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bResult = false;

            // The test id string is the key for this call and for the matching Stop_Service call.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223); //Temporary Window size : earlier 30K
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType ct = CoilType.MDC;
                ObjComm.StartTestCase_V_1_3(3, ct, SectionID.sec7, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);
                // The load is initialized with the default coil type before TPR is configured with
                // the same MDC coil type ct that was used to start the case.
                ObjComm.Pol_UserInteractions(TestAction.INITIALIZE_LOAD, CoilType.DEFAULT); //   Initialize Default Rload to 300 ohms
                ObjComm.Pol_UserInteractions(TestAction.CONFIGURE_TPR_FOR_POWER_TRANSFER, ct);//Dynamically enable RPP/LPP and set to MDC/AFA defaults
                // Passes the current iFWmsupdateCount together with the AddStatusMsgs criteria,
                // which ask for a Control Error message that carries the transfer-phase marker.
                ObjComm.waitforvalidMsgs(60,300,ObjComm.iFWmsupdateCount,AddStatusMsgs());
                // The captured messages are wrapped with C_INVALID and ct; ValidateTest reads only
                // index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.C_INVALID, ct));
                
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bResult;
        }

        public override bool ValidateTest()
        {
            bool bResult = false;
            // Only the first helper is validated. After ValidateSubTest has added the sub-results,
            // the case's own current TestResult is passed back through UpdateTestResult.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // When no capture exists, the case is marked UNDEF_RESULTS rather than FAIL, and
                // the operator is asked to re-run.
                testCase.TestResultObject.UpdateTestResult(TestResult.UNDEF_RESULTS);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return bResult;
        }

        /// <summary>
        /// Builds up to twelve sub-results and adds them to testobj in a nested order. If no
        /// transfer phase holds a CE -60, only resce is added. If Vr fails, only vr is added.
        /// Otherwise the signal strength, identification/configuration and timing results are
        /// added, followed by resce and either the five voltage results or resce alone as UNDEF.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QipktData)
        {
            bool bResult = false;
            // The trailing integers, 1 through 12, give each sub-result a distinct number; every
            // description starts with the spec test id.
            QITestResult vr = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : " + "Establish communication with BSUT to a rectified voltage Vr=7V."), 1);
            QITestResult ss = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Signal strength packet"), 2);
            QITestResult vi = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Identification packet"), 3);
            QITestResult vpch = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Power control hold off Packet"), 4);
            QITestResult vc = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Configuration Packet"), 5);
            QITestResult vt = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Tstart = 15ms"), 6);
            QITestResult v1 = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure rectified voltage V1"), 7);
            QITestResult v2 = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure rectified voltage V2"), 8);
            QITestResult v3 = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure rectified voltage V3"), 9);
            QITestResult vmin = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure rectified voltage Vmin"), 10);
            QITestResult vmax = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure rectified voltage Vmax"), 11);
            QITestResult resce = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify CE -60 packet"), 12);
            QIMsg ss_packet = null;
            QIMsg id_packet = null;
            QIMsg cfg_packet = null;
            QIMsg phc_packet = null;
            
            // pt1 is the transfer phase containing a Control Error whose decoded value is -60. Its
            // index anchors the search for the earlier phases.
            QIPhaseControl pt1 = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(QipktData.QIPhaseControl, Phase_Type.TransferPhase, MsgType.Control_Error, -60, MsgDecodedEnum.Control_Error_Value, false);
            if (pt1 != null)
            {
                // Vr is checked against 7.0 using the messages in pt1; any result other than PASS
                // skips every later check.
                ObjComm.objhelper.validateVR(vr, pt1.qIMsgs, 7.0, 2);
                if (vr.TestResult == TestResult.PASS)
                {
                    testobj.AddTest(vr, true);
                    // pt0 is the ping phase before pt1, and pt2 is the
                    // identification/configuration phase searched from pt0's index, so the three
                    // phases are read in capture order.
                    QIPhaseControl pt0 = ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.Ping_Phase, pt1.index);

                    ss_packet = ObjComm.objhelper.GetExpectedPacketfromPhase(pt0, MsgType.Signal_Strength, 1);
                    // A missing Signal Strength packet is reported as UNDEF_RESULTS with a re-run
                    // hint rather than as FAIL.
                    if (ss_packet != null)
                    {
                        ss.UpdateTestResult(TestResult.PASS);
                        // A found packet links ss to that packet's global index and start/stop
                        // times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(ss, ss_packet.GlobalPktIndex, ss_packet.dStartTime, ss_packet.dStopTime);
                    }
                    else
                    {
                        ss.UpdateTestResult(TestResult.UNDEF_RESULTS);
                        ss.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.", -1);
                    }

                    testobj.AddTest(ss, true);

                    QIPhaseControl pt2 = ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.IndentificationandConfigurationPhase, pt0.index);
                    List<MsgType> lstmsgs = new List<MsgType>() { MsgType.Identification, MsgType.Power_Control_Hold_off, MsgType.CONFIG_EXTENDED_CAPABILITIES };
                    // The phase is checked for Identification, Power Control Hold-off and
                    // Configuration packets, and vt receives the timing result; the 15 matches the
                    // 15 ms in vt's description. vi, vpch and vc are verified and added only when
                    // this returns true, but vt is added either way.
                    if (ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(vt, pt2, lstmsgs, 15, false, 0.25))
                    {
                        id_packet = ObjComm.objhelper.GetExpectedPacketfromPhase(pt2, MsgType.Identification, 1);
                        cfg_packet = ObjComm.objhelper.GetExpectedPacketfromPhase(pt2, MsgType.CONFIG_EXTENDED_CAPABILITIES, 1);
                        phc_packet = ObjComm.objhelper.GetExpectedPacketfromPhase(pt2, MsgType.Power_Control_Hold_off, 1);
                        ObjComm.objhelper.VerifyIdentificationPacket(vi, id_packet);
                        ObjComm.objhelper.VerifyConfigurationPacket(vc, cfg_packet, 1);
                        ObjComm.objhelper.VerifyPowerControlHoldOffPacket(vpch, phc_packet, 50);
                        testobj.AddTest(vi, true);
                        testobj.AddTest(vpch, true);
                        testobj.AddTest(vc, true);
                    }

                    testobj.AddTest(vt, true);
                    QIMsg ce0msg = null;
                    QIMsg ce60msg = null;
                    // Scans pt1 for the first CE -60 packet framed by CE 0 packets. The previous
                    // actual Control Error must be 0, and the next actual Control Error, searched
                    // from the following message, must also be 0. For example, CE 0, CE -60, CE 0
                    // matches, while CE 5, CE -60, CE 0 is skipped and the scan continues.
                    for (int r = 0; r < pt1.qIMsgs.Count; r++)
                    {
                        if (pt1.qIMsgs[r].msgType == MsgType.Control_Error)
                        {
                            QIMsgElement ce_value = ObjComm.objhelper.GetQIdecodedElement(pt1.qIMsgs[r].iMsgElements, MsgDecodedEnum.Control_Error_Value);
                            // The null-conditional operator stops a Control Error without a
                            // decoded value from matching.
                            if (ce_value?.ParamValue == -60)
                            {
                                QIMsg ce60before = ObjComm.objhelper.GetPrevQImessage(pt1.qIMsgs, false, MsgType.Control_Error, MsgCategory.ACTUAL_PACKET, 0, pt1.qIMsgs[r].iMsgInd);
                                QIMsg phasemsg = ObjComm.objhelper.GetImmediateQImsg(pt1.qIMsgs, pt1.qIMsgs[r], false, MsgDecodedEnum.TRANSFER_PHASE_UUID);
                                // The candidate is skipped when the message that GetImmediateQImsg
                                // finds for the transfer-phase marker is a Power Transfer,
                                // Received Power or Low Priority Request message.
                                if (phasemsg == null || (phasemsg.msgType != MsgType.POWER_TRANSFER && phasemsg.msgType != MsgType.RECEIVED_POWER_PACKET && phasemsg.msgType != MsgType.COMMUNICATIONS_LOW_PRIORITY_REQUEST))
                                {
                                    // This bounds check keeps r + 1 inside the list before its
                                    // iMsgInd is read.
                                    if ((r + 1) < pt1.qIMsgs.Count)
                                    {
                                        QIMsg ce60before60 = ObjComm.objhelper.GetNextQImessage(pt1.qIMsgs, false, MsgType.Control_Error, MsgCategory.ACTUAL_PACKET, 0, pt1.qIMsgs[r + 1].iMsgInd);
                                        if (ce60before != null && ce60before60 != null)
                                        {
                                            if (ObjComm.objhelper.VerifyControlErrorExpectedValue(ce60before, 0) && ObjComm.objhelper.VerifyControlErrorExpectedValue(ce60before60, 0))
                                            {
                                                ce0msg = ce60before60;
                                                ce60msg = pt1.qIMsgs[r];
                                                // The break keeps the first qualifying -60 packet.
                                                break;
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }

                    if (ce60msg != null)
                    {
                        double oMin = 0.0;
                        double oAvg = 0.0;
                        double oMax = ce60msg.dStopTime;
                        double oOMax = ce60msg.dStopTime;
                        // V1, V2 and V3 are averages over 0.002 on the rectified-voltage channel,
                        // taken 44, 74 and 104 ms after the -60 packet's stop time; the
                        // descriptions print these times in seconds.
                        double vr1 = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, ce60msg.dStopTime + 0.044, 0.002, "");
                        double vr2 = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, ce60msg.dStopTime + 0.074, 0.002, "");
                        double vr3 = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, ce60msg.dStopTime + 0.104, 0.002, "");
                        // This overload, with a 0.032 span starting at the V1 point, fills oMin,
                        // oAvg, oMax and oOMax. oMin is judged as Vmin and oAvg as Vmax, while
                        // oMax and oOMax are reported as their time stamps.
                        AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, ce60msg.dStopTime + 0.044, 0.032, out oMin, out oAvg, out oMax, out oOMax, 10);
                        // Values are rounded to two decimals before any comparison, so the limits
                        // apply to the values as displayed.
                        vr1 = Math.Round(vr1, 2, MidpointRounding.AwayFromZero);
                        vr2 = Math.Round(vr2, 2, MidpointRounding.AwayFromZero);
                        vr3 = Math.Round(vr3, 2, MidpointRounding.AwayFromZero);
                        // V3 must stay within 2% of V2; for example, V2 = 6.00 gives a range of
                        // 5.88 to 6.12.
                        double vr3_min = Math.Round(vr2 - vr2 * 0.02, 2, MidpointRounding.AwayFromZero);
                        double vr3_max = Math.Round(vr2 + vr2 * 0.02, 2, MidpointRounding.AwayFromZero);
                        oMin = Math.Round(oMin, 2, MidpointRounding.AwayFromZero);
                        oAvg = Math.Round(oAvg, 2, MidpointRounding.AwayFromZero);
                        // Vmin sits below V2 by a quarter of the drop from V1 to V2, and Vmax is
                        // V1 plus 2%. For example, V1 = 7.00 and V2 = 6.00 give Vmin 5.75 and Vmax
                        // 7.14.
                        double Vmin = Math.Round(vr2 - (vr1 - vr2) / 4, 2, MidpointRounding.AwayFromZero);
                        double Vmax = Math.Round(vr1 + vr1 * 0.02, 2, MidpointRounding.AwayFromZero);

                        // This branch is reached only after the framed CE -60 pattern was found,
                        // so resce passes here without a further check.
                        resce.UpdateTestResult(TestResult.PASS);
                        resce.UpdateTestDesc(string.Format("TPR send ten CE/0 data packets, one CE/-60 data packet, and ten CE/0 data packets at {0}", ce60msg.dStartTime.FormatTime()), -1);
                        testobj.AddTest(resce, true);

                        // V1 must lie within 6.86 to 7.14 V and V2 within 5.0 to 6.8 V; a value
                        // exactly on a bound passes.
                        if (vr1 > 7.14 || vr1 < 6.86)
                            v1.UpdateTestResult(TestResult.FAIL);
                        else
                            v1.UpdateTestResult(TestResult.PASS);
                        if (vr2 > 6.8 || vr2 < 5.0)
                            v2.UpdateTestResult(TestResult.FAIL);
                        else
                            v2.UpdateTestResult(TestResult.PASS);
                        if (vr3 > vr3_max || vr3 < vr3_min)
                            v3.UpdateTestResult(TestResult.FAIL);
                        else
                            v3.UpdateTestResult(TestResult.PASS);

                        // The minimum must lie between Vmin and V2. With the example above, 5.80
                        // passes and 5.70 fails.
                        if (oMin > vr2 || oMin < Vmin)
                            vmin.UpdateTestResult(TestResult.FAIL);
                        else
                            vmin.UpdateTestResult(TestResult.PASS);

                        // The Vmax result is judged on oAvg, which must lie between V2 and Vmax;
                        // for V2 6.00 and Vmax 7.14, 6.50 passes.
                        if (oAvg < vr2 || oAvg > Vmax)
                            vmax.UpdateTestResult(TestResult.FAIL);
                        else
                            vmax.UpdateTestResult(TestResult.PASS);

                        // Each measurement records its value with its sample time as text; for
                        // Vmin and Vmax, the oMax and oOMax stamps are used instead.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Power_ControlVOUT7p2VRET60V1,(ce60msg?.dStopTime + 0.044).ToString(), vr1, Measurement_Unit.DOUBLE, Measurement_Unit_Prefix.FEMTO));
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Power_ControlVOUT7p2VRET60V2, (ce60msg?.dStopTime + 0.074).ToString(), vr2, Measurement_Unit.DOUBLE, Measurement_Unit_Prefix.FEMTO));
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Power_ControlVOUT7p2VRET60V3, (ce60msg?.dStopTime + 0.104).ToString(), vr3, Measurement_Unit.DOUBLE, Measurement_Unit_Prefix.FEMTO));
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Power_ControlVOUT7p2VRET60Vmin, oMax.ToString(), oMin, Measurement_Unit.DOUBLE, Measurement_Unit_Prefix.FEMTO));
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Power_ControlVOUT7p2VRET60Vmax, oOMax.ToString(), oAvg, Measurement_Unit.DOUBLE, Measurement_Unit_Prefix.FEMTO));
                        v1.UpdateTestDesc((string.Format("Measured Rectified Voltage V1 is {0}V at {1}S , Limits: [6.86V ~ 7.14V]", vr1, (ce60msg.dStopTime + 0.044).ToString("##.####"))), -1);
                        v2.UpdateTestDesc(string.Format("Measured Rectified Voltage V2 is {0}V at {1}S , Limits: [5.0V ~ 6.8V]", vr2, (ce60msg.dStopTime + 0.074).ToString("##.####")), -1);
                        v3.UpdateTestDesc(string.Format("Measured Rectified Voltage V3 is {0}V at {1}S , Limits: [{2}V ~ {3}V]", vr3, (ce60msg.dStopTime + 0.104).ToString("##.####"), vr3_min, vr3_max), -1);
                        vmin.UpdateTestDesc(string.Format("Measured Rectified Voltage Vmin is {0}V at {1}S , Limits: [{2}V ~ {3}V]", oMin, oMax.ToString("##.####"), Vmin, vr2), -1);
                        vmax.UpdateTestDesc(string.Format("Measured Rectified Voltage Vmax is {0}V at {1}S , Limits: [{2}V ~ {3}V]", oAvg, oOMax.ToString("##.####"), vr2, Vmax), -1);
                        // Each voltage result is linked to the -60 packet's global index and uses
                        // its own sample time as both start and stop.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(v1, ce60msg.GlobalPktIndex, (double)(ce60msg?.dStopTime + 0.044), (double)(ce60msg?.dStopTime + 0.044));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(v2, ce60msg.GlobalPktIndex, (double)(ce60msg?.dStopTime + 0.074), (double)(ce60msg?.dStopTime + 0.074));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(v3, ce60msg.GlobalPktIndex, (double)(ce60msg?.dStopTime + 0.104), (double)(ce60msg?.dStopTime + 0.104));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(vmin, ce60msg.GlobalPktIndex, oMax, oMax);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(vmax, ce60msg.GlobalPktIndex, oOMax, oOMax);
                        testobj.AddTest(v1, true);
                        testobj.AddTest(v2, true);
                        testobj.AddTest(v3, true);
                        testobj.AddTest(vmin, true);
                        testobj.AddTest(vmax, true);
                    }
                    else
                    {
                        // Without a framed CE -60 packet, resce is UNDEF_RESULTS and no voltage
                        // results are added.
                        resce.UpdateTestResult(TestResult.UNDEF_RESULTS);
                        resce.UpdateTestDesc("Tester unable to send Control Error Message with Control Error value -60.", -1);
                        testobj.AddTest(resce, true);
                    }
                }
                else
                {
                    // vr carries the non-PASS result set by validateVR.
                    testobj.AddTest(vr, true);
                }
            }
            else
            {
                // Without a transfer phase holding CE -60, only resce is reported.
                resce.UpdateTestResult(TestResult.UNDEF_RESULTS);
                resce.UpdateTestDesc("Tester could not sent CE -60 packet,Verify setup and re-run again.", -1);
                testobj.AddTest(resce, true);
            }
            // The returned flag stays false; results are held in testobj.
            return bResult;
        }


        /// <summary>
        /// Builds the criteria for waitforvalidMsgs: one element asking for a Control Error with
        /// the transfer-phase marker, plus the operator texts shown when it is or is not received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _reqPkts = new List<StatusMessageElement>();
            StatusMessageElement msg = new StatusMessageElement(MsgType.Control_Error, false, 3, MsgDecodedEnum.TRANSFER_PHASE_UUID);
            msg.strReceivedExpData = "Tester entered Power Transfer Phase";
            msg.strNotreceivedExpData = "Tester yet to enter Power Transfer Phase, please adjust the coil !";
            _reqPkts.Add(msg);
            return new StatusMessage(_reqPkts, 4);
        }
    }
}
