/*
 * Runs one end-of-power-transfer test using EPT payload 8. ExecuteTestcase queues that single
 * packet on the tester, starts the section run, has the operator place and remove the device, and
 * stores the captured messages. ValidateTest then reads the first stored capture and passes it to
 * ValidateSubTest, so capture must precede validation. ValidateSubTest checks the decoded reason
 * against 8, checks the timing across all EPT packets, and works out T-terminate from messages
 * after the last EPT packet. Every check is recorded as a child result on the case's result
 * object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    internal class TEST_PTX_CPX_POW_S11_EPT_008 : TCExecutionAbstract
    {
        /// <summary>
        /// Stop_Service follows the selection block, so it runs even if the case is not selected;
        /// errOccured is returned as false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool errOccured = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // A deselected case stores no capture, which ValidateTest reports as Invalid.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> packetList = new List<QiPacket>();
                QiPacket qiPacket = new QiPacket(5, (byte)MsgCategory.EPT, (byte)AppFrameWork.MsgType.End_Power_Transfer, (byte)MsgCategory.EPT, false, false);
                // Byte 8 is the reason value that the later check compares with the decoded
                // packet.
                qiPacket.payload = new List<byte>() { 8 };
                qiPacket.PreambleCount = 0;
                packetList.Add(qiPacket);
                // The tester is cleared before the new list is loaded, and both steps come before
                // StartTestCase_V_1_3.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.TESTCASE_1, packetList);
                //  Start the FW application
                ObjComm.StartTestCase_V_1_3((int)Phase_Type.Power_transfer_Phase, CoilType.WPC_BPP, SectionID.POWER_S11_EPT, false);
                //  Perform user interactions as needed
                ObjComm.Pol_UserInteractions(TestAction.Place_Device, CoilType.WPC_BPP);
                // Placement and removal both fall inside the capture that follows.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Device, CoilType.WPC_BPP);
                //  Wait for the test case to complete. 
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only this first stored helper, built with the Default subtest and BPP coil, is
                // validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.WPC_BPP));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return errOccured;
        }
        public override bool ValidateTest()
        {
            bool ntfStatus = false;
            // An empty helper list marks the parent Invalid with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ntfStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Runs after the children are added and passes the parent's current TestResult
                // back through UpdateTestResult.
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
        /// Sets up three children numbered 1 to 3. Each nested null check, on the phase, the PTH
        /// packet or the EPT packet, ends with only child 1 marked Invalid when it fails.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ntfStatus = false;
            try
            {
                QITestResult qi_eptNR_qIchild = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/nr packet", 1);
                QITestResult qIchild_Tterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 2);
                QITestResult qIChild_EPTPktTiming = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure timing of EPT/nr packet", 3);
                //  Verify expected QI messages
                QIPhaseControl Exp_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Power_transfer_Phase, 0, (int)Phase_Steps.EPT, AppFrameWork.MsgType.End_Power_Transfer);
                if (Exp_PT != null)
                {
                    // The PTH packet (index 1) is required before the EPT packet at index 0 is
                    // examined.
                    QIMsg Power_Transfer_Pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Exp_PT, MsgType.PTH, 1);
                    if (Power_Transfer_Pkt != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Exp_PT, AppFrameWork.MsgType.End_Power_Transfer, 0);
                        if (Illegal_pkt != null)
                        {
                            //  Verify EPT packet
                            QIMsgElement msgelement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.EPT_REASON_TYPES);
                            // Child 1 gets the packet's global index and timing before its
                            // verdict.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qi_eptNR_qIchild, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            // The child passes only when the decoded reason is 8, the byte sent in
                            // ExecuteTestcase; otherwise it is marked Invalid.
                            if (msgelement.ParamValue == 8)
                            {
                                qi_eptNR_qIchild.UpdateTestResult(TestResult.PASS);
                                qi_eptNR_qIchild.UpdateTestDesc("Tester sent EPT/nr data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);
                            }
                            else
                            {
                                qi_eptNR_qIchild.UpdateTestResult(TestResult.Invalid);
                                qi_eptNR_qIchild.UpdateTestDesc("Tester unable to send EPT/nr data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);
                            }
                            qITest.AddTest(qi_eptNR_qIchild, true);
                            // Before veryfying T-terminate description : If the test is Invalidation test already tester has send
                            //  consecutive legal EPT packets via BSUT and the last EPT packet will be treated as Illegal_pkt
                            List<QIMsg> qiEPTpkts = Exp_PT.qIMsgs.FindAll(x => x.msgType == AppFrameWork.MsgType.End_Power_Transfer);
                            // The last EPT packet becomes the reference for T-terminate. For
                            // example, with a single EPT packet the reference stays the same
                            // packet, and child 3 reads "Tester sent 1 consecutive EPT packets."
                            if (qiEPTpkts.Count > 0)
                                Illegal_pkt = qiEPTpkts.Last();
                            else
                                Illegal_pkt = null;
                            qIChild_EPTPktTiming.UpdateTestDesc("Tester sent " + qiEPTpkts.Count.ToString() + " consecutive EPT packets.", -1);
                            // The helper compares the EPT list against the limits 5000 and 3000
                            // and writes the result into child 3.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qIChild_EPTPktTiming, qiEPTpkts, 5000, 3000);
                            qITest.AddTest(qIChild_EPTPktTiming, true);

                            // The DV_FW_LEGACY phase is located relative to Exp_PT.index; if it is
                            // absent, child 2 is marked Invalid below.
                            QIPhaseControl Exp_FWLegacy = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.DV_FW_LEGACY, Exp_PT.index, 1, MsgType.Unknown);
                            if (Exp_FWLegacy != null)
                            {
                                // Only messages starting after the reference EPT packet are
                                // considered, and the first match or null is taken.
                                QIMsg Legacy_CFG_FWImgInst = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.CFG_FWImageInstall && x.dStartTime > Illegal_pkt.dStartTime);
                                AssersionMsg qIAsserionMsgs = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.AstMSG_CoilVoltageCheckPeriod && x.dStartTime > Illegal_pkt.dStartTime);
                                // The coil-voltage assertion wins when present; otherwise
                                // T-terminate comes from the CFG_FWImageInstall message, which may
                                // be null.
                                if (qIAsserionMsgs != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qIchild_Tterminate, qIAsserionMsgs, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    ObjComm.objhelper.GetT_terminate(qIchild_Tterminate, Legacy_CFG_FWImgInst, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                // Detach is the Switch_to_Digital_Ping state event preceding the
                                // CFG message's index, or null without a CFG message.
                                QIMsg Detach = Legacy_CFG_FWImgInst != null ? ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs,false, MsgType.Switch_to_Digital_Ping, MsgCategory.QIStateEvent, 0, Legacy_CFG_FWImgInst.iMsgInd) : null;
                                double? CFG_time = Legacy_CFG_FWImgInst?.dStartTime;
                                double? Detach_time = Detach?.dStartTime;
                                // If either time is null, the difference is null and the test
                                // below is false. For example, CFG at 75 and Detach at 10 give 65,
                                // which is over 60, so child 2 is marked Invalid.
                                double? diff_time_Detch_CFG = CFG_time - Detach_time;
                                double ReductionTime = 60;
                                if (diff_time_Detch_CFG > ReductionTime)
                                {
                                    qIchild_Tterminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet", -1);
                                    qIchild_Tterminate.UpdateTestResult(TestResult.Invalid);
                                    // When Detach is present, child 2 is remapped to span from the
                                    // CFG message's start to Detach's start.
                                    if (Detach != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIchild_Tterminate, Legacy_CFG_FWImgInst.GlobalPktIndex, Legacy_CFG_FWImgInst.dStartTime, Detach.dStartTime);
                                }
                                // Child 2 is attached regardless of the threshold result.
                                qITest.AddTest(qIchild_Tterminate, true);
                            }
                            else
                            {
                                // No DV_FW_LEGACY phase means no T-terminate measurement can be
                                // made.
                                qIchild_Tterminate.UpdateTestDesc("BSUT didn't removed power signal", -1);
                                qIchild_Tterminate.UpdateTestResult(TestResult.Invalid);
                                qITest.AddTest(qIchild_Tterminate, true);
                            }
                        }
                        else
                        {
                            // No EPT packet was found in the phase, so only child 1 is added.
                            qi_eptNR_qIchild.UpdateTestResult(TestResult.Invalid);
                            qi_eptNR_qIchild.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run", -1);
                            qITest.AddTest(qi_eptNR_qIchild, true);
                        }
                    }
                    else
                    {
                        // The PTH packet is missing, so the EPT checks are not run.
                        qi_eptNR_qIchild.UpdateTestDesc("Tester unable to send EPT packets,Verify the setup and re run", -1);
                        qi_eptNR_qIchild.UpdateTestResult(TestResult.Invalid);
                        qITest.AddTest(qi_eptNR_qIchild, true);
                    }
                }
                else
                {
                    // The power transfer phase with an EPT step is missing from the capture.
                    qi_eptNR_qIchild.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run", -1);
                    qi_eptNR_qIchild.UpdateTestResult(TestResult.Invalid);
                    qITest.AddTest(qi_eptNR_qIchild, true);
                }

            }
            catch (Exception ex)
            {
                // Validation stops at the exception, keeps the children already added, and logs
                // the error with the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return ntfStatus;
        }
        /// <summary>
        /// Builds the two expectations watched during capture, PTH first and End_Power_Transfer
        /// second, with received and not-yet-received texts for each.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusElements = new List<StatusMessageElement>();
            StatusMessageElement SME_StartPowerTransfer = new StatusMessageElement(AppFrameWork.MsgType.PTH, false, 1, MsgDecodedEnum.PT_HEADER);
            SME_StartPowerTransfer.strReceivedExpData = "Tester establishes Communication with BSUT.";
            SME_StartPowerTransfer.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusElements.Add(SME_StartPowerTransfer);
            StatusMessageElement SME_EPT = new StatusMessageElement(AppFrameWork.MsgType.End_Power_Transfer, false, 2, MsgDecodedEnum.PT_HEADER);
            SME_EPT.strReceivedExpData = "Tester sent EPT/nr data packet.";
            SME_EPT.strNotreceivedExpData = "Tester yet to send EPT/nr, please adjust the coil!";
            statusElements.Add(SME_EPT);
            // The count 2 matches the two elements placed in the list.
            return new StatusMessage(statusElements, 2);
        }
    }
}
