/*
 * Runs a connected-load power-control check in which the tester sends a Control Error of +60
 * between Control Error 0 packets, and the code times how long the rectified voltage takes to
 * reach 7.2 V. ExecuteTestcase captures transfer-phase traffic into one QIvalidationhelper, and
 * ValidateTest passes the first helper to ValidateSubTest. ValidateSubTest checks Vr and the
 * hold-off and configuration packets, finds the framed +60 packet, and times the voltage crossing.
 * Results go into the case's result object, and the stabilize time is also stored as a measurement
 * in milliseconds.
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
    /// Overrides the TCExecutionAbstract steps, using the inherited ObjComm, testCase and
    /// qIvalidationhelpers members for shared state.
    /// </summary>
    class Power_Control_21 : TCExecutionAbstract
    {
        /// <summary>
        /// This hook does nothing, and PreValidationCheck always returns true, so neither one gates
        /// the run.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Starts the service and, when the case is selected, starts the case, initializes the
        /// load, configures TPR with ct, waits for traffic and stores the messages. Stop_Service
        /// runs in every path, and the returned flag stays false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bResult = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223); //Temporary Window size : earlier 30K
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType ct = CoilType.MDC;
                ObjComm.StartTestCase_V_1_3(4, ct, SectionID.sec7, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);
                ObjComm.Pol_UserInteractions(TestAction.INITIALIZE_LOAD, CoilType.DEFAULT); //   Initialize Default Rload to 300 ohms
                ObjComm.Pol_UserInteractions(TestAction.CONFIGURE_TPR_FOR_POWER_TRANSFER, ct);//Dynamically enable RPP/LPP and set to MDC/AFA defaults
                // The wait uses the AddStatusMsgs criteria, starting from the current
                // iFWmsupdateCount.
                ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.C_INVALID, ct));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bResult;
        }

        public override bool ValidateTest()
        {
            bool bResult = false;
            // Only the first helper is validated. An empty list gives UNDEF_RESULTS with a re-run
            // hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.UNDEF_RESULTS);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return bResult;
        }

        /// <summary>
        /// Adds vr first. If vr passes, it adds vpch and vc, then resce, and finally vt when the
        /// +60 packet is found. Without a transfer phase that holds a CE +60, only resce is added.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QipktData)
        {
            bool bResult = false;

            
            QITestResult vr = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : " + "Establish communication with BSUT to a rectified voltage Vr=7V."), 1);
            QITestResult vpch = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Power control hold off Packet"), 2);
            QITestResult vc = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Configuration Packet"), 5);
            QITestResult vt = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure Tstabilize just before rectified voltage crosses 7.2"), 3);
            QITestResult resce = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify CE +60 packet"), 4);
            QIMsg phc_packet = null;
            // pt1 is the transfer phase holding a Control Error decoded as +60.
            QIPhaseControl pt1 = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(QipktData.QIPhaseControl, Phase_Type.TransferPhase, MsgType.Control_Error, 60, MsgDecodedEnum.Control_Error_Value, false);
            if (pt1 != null)
            {
                ObjComm.objhelper.validateVR(vr, pt1.qIMsgs, 7.0, 2);
                if (vr.TestResult == TestResult.PASS)
                {
                    testobj.AddTest(vr, true);
                    // The ping phase before pt1, and the identification/configuration phase after
                    // that ping, are read. The hold-off and configuration checks run without the
                    // phase itself being validated first.
                    QIPhaseControl pt2 = ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.Ping_Phase, pt1.index);
                    QIPhaseControl pt3 = ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.IndentificationandConfigurationPhase, pt2.index);
                    phc_packet = ObjComm.objhelper.GetExpectedPacketfromPhase(pt3, MsgType.Power_Control_Hold_off, 1);
                    ObjComm.objhelper.VerifyPowerControlHoldOffPacket(vpch, phc_packet, 100);
                    testobj.AddTest(vpch, true);
                    // List.Find returns the first configuration packet in pt3, or null if there is
                    // none; that value is passed unchanged to VerifyConfigurationPacket.
                    QIMsg cfg_packet = pt3.qIMsgs.Find(x => x.msgType == MsgType.CONFIG_EXTENDED_CAPABILITIES);
                    ObjComm.objhelper.VerifyConfigurationPacket(vc, cfg_packet, 1);
                    testobj.AddTest(vc, true);
                    QIMsg ce60befmsg = null;
                    QIMsg ceMsg=null;
                    // Uses the same framing search as the -60 case: it takes the first CE +60
                    // whose previous and next actual Control Error packets are both 0. Candidates
                    // are skipped when their transfer-phase marker message is a Power Transfer,
                    // Received Power or Low Priority Request message.
                    for (int r=0; r < pt1.qIMsgs.Count; r++)
                    {
                        if(pt1.qIMsgs[r].msgType == MsgType.Control_Error)
                        {
                            QIMsgElement ce_value = ObjComm.objhelper.GetQIdecodedElement(pt1.qIMsgs[r].iMsgElements, MsgDecodedEnum.Control_Error_Value);
                            if (ce_value?.ParamValue == 60)
                            {
                                QIMsg ce60before = ObjComm.objhelper.GetPrevQImessage(pt1.qIMsgs, false, MsgType.Control_Error, MsgCategory.ACTUAL_PACKET, 0, pt1.qIMsgs[r].iMsgInd);
                                QIMsg phasemsg = ObjComm.objhelper.GetImmediateQImsg(pt1.qIMsgs, pt1.qIMsgs[r], false, MsgDecodedEnum.TRANSFER_PHASE_UUID);
                                if (phasemsg == null || (phasemsg.msgType != MsgType.POWER_TRANSFER && phasemsg.msgType != MsgType.RECEIVED_POWER_PACKET && phasemsg.msgType != MsgType.COMMUNICATIONS_LOW_PRIORITY_REQUEST))
                                {
                                    if ((r + 1) < pt1.qIMsgs.Count)
                                    {
                                        QIMsg ce60before60 = ObjComm.objhelper.GetNextQImessage(pt1.qIMsgs, false, MsgType.Control_Error, MsgCategory.ACTUAL_PACKET, 0, pt1.qIMsgs[r + 1].iMsgInd);
                                        if (ce60before != null && ce60before60 != null)
                                        {
                                            if (ObjComm.objhelper.VerifyControlErrorExpectedValue(ce60before, 0) && ObjComm.objhelper.VerifyControlErrorExpectedValue(ce60before60, 0))
                                            {
                                                ce60befmsg = ce60before60;
                                                ceMsg = pt1.qIMsgs[r];
                                                break;
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                    

                    if (ceMsg != null)
                    {
                        resce.UpdateTestResult(TestResult.PASS);
                        resce.UpdateTestDesc(string.Format("TPR send ten CE/0 data packets, one CE/+60 data packet, and ten CE/0 data packets at {0}", ceMsg.dStartTime.FormatTime()), -1);
                        // Here, resce is linked to the +60 packet's global index and start/stop
                        // times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(resce, ceMsg.GlobalPktIndex, ceMsg.dStartTime, ceMsg.dStopTime);
                        testobj.AddTest(resce, true);
                        // vstab is the time the rectified-voltage channel crosses 7.2 V, searched
                        // from the +60 packet's stop time. A value of zero or below is treated as
                        // no crossing and sets Tstab to 0.
                        double vstab = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetCrossOverTime((int)MeasurementChannels.Rectified_Voltage, ceMsg.dStopTime, 7.2, 0, true);
                        double Tstab = Math.Abs(ceMsg.dStopTime - vstab);
                        if (vstab <= 0)
                            Tstab = 0;
                        // Tstab passes only in the range 0.1 to 0.2 s inclusive. For example, a
                        // crossing 0.15 s after the stop time gives 0.15 and passes, 0.08 or 0.25
                        // fails, and 0 fails with the not-regulated text.
                        if (Tstab < 0.1)
                        {
                            vt.UpdateTestResult(TestResult.FAIL);
                            if (Tstab == 0)
                                vt.UpdateTestDesc("Voltage not regulated to 7.2V after sending CE with +60, Unable to measure Tstabilize time", -1);
                            else
                                vt.UpdateTestDesc("Measured Tstabilize time is " + Tstab.FormatTime() + " at : " + ceMsg.dStopTime.FormatTime() + " Expected is : >=100mS", -1);
                        }
                        else
                        {
                            if (Tstab > 0.2)
                            {
                                vt.UpdateTestResult(TestResult.FAIL);
                                vt.UpdateTestDesc("BSUT unable to regulate 7.2V, Measured Tstabilize time is 0ms, Limits : >=100mS", -1);
                            }
                            else
                            {
                                vt.UpdateTestResult(TestResult.PASS);
                                vt.UpdateTestDesc("Measured BSUT time is " + Tstab.FormatTime() + " Limits : >=100mS", -1);
                            }
                        }
                            // The measurement is stored for every outcome and converted to
                            // milliseconds, so 0.15 s is saved as 150, with the crossing time as
                            // text.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.PowerControl_Tstabilize, vstab.ToString(), Tstab*1000, Measurement_Unit.Second, Measurement_Unit_Prefix.MILLI));
                        testobj.AddTest(vt, true);
                     
                    }
                    else
                    {
                        resce.UpdateTestResult(TestResult.UNDEF_RESULTS);
                        resce.UpdateTestDesc("Tester unable to send Control Error Message with Control Error value +60.", -1);
                        testobj.AddTest(resce, true);
                    }
                }
                else
                {
                    // A failed Vr is replaced with UNDEF_RESULTS and a description saying
                    // Tstabilize could not be measured; nothing else is added.
                    vr.UpdateTestResult(TestResult.UNDEF_RESULTS);
                    vr.TestDesc = "Since BSUT failed to regulate to 7.2Volts, Tester failed to measure Tstabilize";
                    testobj.AddTest(vr, true);
                }
            }
            else
            {
                resce.UpdateTestResult(TestResult.UNDEF_RESULTS);
                // Without a transfer phase holding CE +60, only resce is reported.
                resce.UpdateTestDesc("Tester could not sent CE +60 packet,Verify setup and re-run again.", -1);
                testobj.AddTest(resce, true);
            }
            return bResult;
        }


        /// <summary>
        /// Builds the wait criteria: one Control Error element with the transfer-phase marker, plus
        /// the operator texts shown when it is or is not received.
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
