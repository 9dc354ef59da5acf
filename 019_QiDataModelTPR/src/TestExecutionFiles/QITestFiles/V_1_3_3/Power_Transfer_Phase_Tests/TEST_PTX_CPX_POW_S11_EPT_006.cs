/*
 * Runs one end-of-power-transfer test. The tester loops a single End Power Transfer packet
 * carrying payload 5, the operator places and removes the device, and the resulting message log is
 * captured. ExecuteTestcase stores that capture in qIvalidationhelpers, and ValidateTest later
 * passes the first stored capture to ValidateSubTest, so the two must run in that order.
 * ValidateSubTest finds the power transfer phase, checks the decoded EPT reason against 5,
 * measures the spacing of the EPT packets, then times how the BSUT ends power after the last one.
 * Each check becomes a child QITestResult attached to the test case's result object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    internal class TEST_PTX_CPX_POW_S11_EPT_006 : TCExecutionAbstract
    {
        /// <summary>
        /// Start_Service runs before the selection check and Stop_Service after it, so the service
        /// is stopped even when the case is not selected; errOccured is returned as false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool errOccured = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // A deselected case adds nothing to qIvalidationhelpers, so ValidateTest later takes
            // its Invalid branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> packetList = new List<QiPacket>();
                QiPacket qiPacket = new QiPacket(5, (byte)MsgCategory.EPT, (byte)AppFrameWork.MsgType.End_Power_Transfer, (byte)MsgCategory.EPT, false, false);
                // The single payload byte 5 is the reason value that ValidateSubTest expects to
                // read back from the decoded EPT packet.
                qiPacket.payload = new List<byte>() { 5 };
                qiPacket.PreambleCount = 0;
                packetList.Add(qiPacket);
                // Earlier tester state is cleared before the one-packet list is handed to
                // LoopPacketwithTimer, and both steps come before StartTestCase_V_1_3 starts the
                // section run.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.TESTCASE_1, packetList);
                //  Start the FW application
                ObjComm.StartTestCase_V_1_3((int)Phase_Type.Power_transfer_Phase, CoilType.WPC_BPP, SectionID.POWER_S11_EPT, false);
                //  Perform user interactions as needed
                ObjComm.Pol_UserInteractions(TestAction.Place_Device, CoilType.WPC_BPP);
                // Placement and removal are issued back to back, and the capture that follows
                // covers both.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Device, CoilType.WPC_BPP);
                //  Wait for the test case to complete. 
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());                       
                // After the wait, which receives the expectations from AddStatusMsgs, the updated
                // messages are wrapped with the Default subtest and BPP coil type; validation
                // reads only this first entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.WPC_BPP));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return errOccured;
        }
        public override bool ValidateTest()
        {
            bool ntfStatus = false;
            // An empty list means no capture was stored, for example when the case was not
            // selected, and the parent is marked Invalid with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ntfStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // By this point ValidateSubTest has added the child results, and the parent's
                // current TestResult is passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return ntfStatus;
        }
        /// <summary>
        /// Creates three children numbered 1 to 3: the reason check, T-terminate and EPT timing.
        /// The nested null checks stop at the first missing piece, and in that case only child 1 is
        /// recorded.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ntfStatus = false;
            try
            {               
                QITestResult qi_eptoc_qIchild = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/oc packet", 1);
                QITestResult qIchild_Tterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 2);
                QITestResult qIChild_EPTPktTiming = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure timing of EPT/oc packet", 3);
                //  Verify expected QI messages
                QIPhaseControl Exp_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Power_transfer_Phase, 0, (int)Phase_Steps.EPT, AppFrameWork.MsgType.End_Power_Transfer);
                if (Exp_PT != null)
                {
                    // The phase must contain a PTH packet, requested with index 1, before the EPT
                    // packet is looked up with index 0.
                    QIMsg Power_Transfer_Pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Exp_PT, MsgType.PTH, 1);
                    if (Power_Transfer_Pkt != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Exp_PT, AppFrameWork.MsgType.End_Power_Transfer, 0);
                        if (Illegal_pkt != null)
                        {
                            //  Verify EPT packet
                            QIMsgElement msgelement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.EPT_REASON_TYPES);
                            // Child 1 is tied to the packet's global index and start and stop
                            // times before its verdict is set.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qi_eptoc_qIchild, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            // The child passes only when the decoded EPT_REASON_TYPES value equals
                            // 5, the byte queued in ExecuteTestcase; any other value marks it
                            // Invalid.
                            if (msgelement.ParamValue == 5)
                            {
                                qi_eptoc_qIchild.UpdateTestResult(TestResult.PASS);
                                qi_eptoc_qIchild.UpdateTestDesc("Tester sent EPT/oc data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);
                            }
                            else
                            {
                                qi_eptoc_qIchild.UpdateTestResult(TestResult.Invalid);
                                qi_eptoc_qIchild.UpdateTestDesc("Tester unable to send EPT/oc data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);
                            }
                            qITest.AddTest(qi_eptoc_qIchild, true);
                            // Before veryfying T-terminate description : If the test is Invalidation test already tester has send
                            //  consecutive legal EPT packets via BSUT and the last EPT packet will be treated as Illegal_pkt
                            List<QIMsg> qiEPTpkts = Exp_PT.qIMsgs.FindAll(x => x.msgType == AppFrameWork.MsgType.End_Power_Transfer);
                            // The last EPT packet in the phase replaces Illegal_pkt as the
                            // reference for T-terminate. For example, with EPT packets at 100, 400
                            // and 700 the reference becomes the one at 700, and child 3 reads
                            // "Tester sent 3 consecutive EPT packets."
                            if (qiEPTpkts.Count > 0)
                                Illegal_pkt = qiEPTpkts.Last();
                            else
                                Illegal_pkt = null;
                            qIChild_EPTPktTiming.UpdateTestDesc("Tester sent " + qiEPTpkts.Count.ToString() + " consecutive EPT packets.", -1);
                            // The helper receives the whole EPT list with the limits 5000 and 3000
                            // and writes its verdict into child 3.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qIChild_EPTPktTiming, qiEPTpkts, 5000, 3000);
                            qITest.AddTest(qIChild_EPTPktTiming, true);

                            // The DV_FW_LEGACY phase is looked up relative to Exp_PT.index; if it
                            // is absent, T-terminate is marked Invalid in the else branch below.
                            QIPhaseControl Exp_FWLegacy = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.DV_FW_LEGACY, Exp_PT.index, 1, MsgType.Unknown);
                            if (Exp_FWLegacy != null)
                            {
                                // Both searches keep only messages that start after the reference
                                // EPT packet, and Find returns the first match or null.
                                QIMsg Legacy_CFG_FWImgInst = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.CFG_FWImageInstall && x.dStartTime > Illegal_pkt.dStartTime);
                                AssersionMsg qIAsserionMsgs = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.AstMSG_CoilVoltageCheckPeriod && x.dStartTime > Illegal_pkt.dStartTime);
                                // A coil-voltage assertion, when found, takes precedence as the
                                // T-terminate source; otherwise the CFG_FWImageInstall message is
                                // used, and it may be null.
                                if (qIAsserionMsgs != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qIchild_Tterminate, qIAsserionMsgs, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    ObjComm.objhelper.GetT_terminate(qIchild_Tterminate, Legacy_CFG_FWImgInst, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                // Detach is the Switch_to_Digital_Ping state event that
                                // GetPrevQImessage finds before the CFG message's index; it is
                                // null when there is no CFG message.
                                QIMsg Detach = Legacy_CFG_FWImgInst == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs,false, MsgType.Switch_to_Digital_Ping, MsgCategory.QIStateEvent, 0, Legacy_CFG_FWImgInst.iMsgInd);
                                double? CFG_time = Legacy_CFG_FWImgInst?.dStartTime;
                                double? Detach_time = Detach?.dStartTime;
                                // This uses lifted nullable arithmetic: if either time is null,
                                // the difference is null and the comparison below is false, so
                                // child 2 keeps what the T-terminate helper set. For example, CFG
                                // at 130 and Detach at 50 give 80, which exceeds 60 and marks
                                // child 2 Invalid.
                                double? diff_time_Detch_CFG = CFG_time - Detach_time;
                                double ReductionTime = 60;
                                if (diff_time_Detch_CFG > ReductionTime)
                                {
                                    qIchild_Tterminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet", -1);
                                    qIchild_Tterminate.UpdateTestResult(TestResult.Invalid);
                                    // The index and timing are remapped to span from the CFG
                                    // message to Detach.
                                    if (Detach != null)
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIchild_Tterminate, Legacy_CFG_FWImgInst.GlobalPktIndex, Legacy_CFG_FWImgInst.dStartTime, Detach.dStartTime);
                                }
                                // Child 2 is added whether or not the threshold was exceeded.
                                qITest.AddTest(qIchild_Tterminate, true);
                            }
                            else
                            {
                                qIchild_Tterminate.UpdateTestDesc("BSUT didn't removed power signal", -1);
                                qIchild_Tterminate.UpdateTestResult(TestResult.Invalid);
                                qITest.AddTest(qIchild_Tterminate, true);
                            }
                        }
                        else
                        {
                            // The phase had a PTH packet but no EPT packet, so only child 1 is
                            // added, marked Invalid.
                            qi_eptoc_qIchild.UpdateTestResult(TestResult.Invalid);
                            qi_eptoc_qIchild.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run", -1);
                            qITest.AddTest(qi_eptoc_qIchild, true);
                        }                       
                    }
                    else
                    {
                        // The PTH packet is missing, so the EPT checks are skipped and child 1 is
                        // marked Invalid.
                        qi_eptoc_qIchild.UpdateTestDesc("Tester unable to send EPT packets,Verify the setup and re run", -1);
                        qi_eptoc_qIchild.UpdateTestResult(TestResult.Invalid);
                        qITest.AddTest(qi_eptoc_qIchild, true);
                    }
                }
                else
                {
                    // The power transfer phase with an EPT step was not found in the capture.
                    qi_eptoc_qIchild.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run", -1);
                    qi_eptoc_qIchild.UpdateTestResult(TestResult.Invalid);
                    qITest.AddTest(qi_eptoc_qIchild, true);
                }

            }
            catch (Exception ex)
            {
                // An exception ends validation early, but children added before it stay on qITest;
                // the error is logged with the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return ntfStatus;
        }
        /// <summary>
        /// Builds the two expectations that waitforvalidMsgs tracks during capture, PTH and then
        /// End_Power_Transfer, each with a text for the received and the not-yet-received state.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusElements = new List<StatusMessageElement>();
            StatusMessageElement SME_StartPowerTransfer = new StatusMessageElement(AppFrameWork.MsgType.PTH, false, 1, MsgDecodedEnum.PT_HEADER);
            SME_StartPowerTransfer.strReceivedExpData = "Tester establishes Communication with BSUT.";
            SME_StartPowerTransfer.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusElements.Add(SME_StartPowerTransfer);
            StatusMessageElement SME_EPT = new StatusMessageElement(AppFrameWork.MsgType.End_Power_Transfer, false, 2, MsgDecodedEnum.PT_HEADER);
            SME_EPT.strReceivedExpData = "Tester sent EPT/oc data packet.";
            SME_EPT.strNotreceivedExpData = "Tester yet to send EPT/oc, please adjust the coil!";
            statusElements.Add(SME_EPT);
            // The StatusMessage takes both elements and the value 2, which equals the number of
            // elements added.
            return new StatusMessage(statusElements, 2);
        }
    }
}
