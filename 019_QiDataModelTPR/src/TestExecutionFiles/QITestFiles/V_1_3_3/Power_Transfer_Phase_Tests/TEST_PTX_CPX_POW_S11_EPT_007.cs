/*
 * Runs one end-of-power-transfer test with EPT payload 6. The tester loops that single packet
 * while the operator places and removes the device, and the captured message log is stored for
 * later checks. ValidateTest depends on ExecuteTestcase having run first, because it reads the
 * first entry of qIvalidationhelpers and hands it to ValidateSubTest. That method locates the
 * power transfer phase, confirms the decoded reason equals 6, checks the spacing of all EPT
 * packets, and derives T-terminate from messages that follow the last EPT packet. The outcomes are
 * attached as child results of the case's result object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    internal class TEST_PTX_CPX_POW_S11_EPT_007 : TCExecutionAbstract
    {
        /// <summary>
        /// The service is stopped after the selection block, so Stop_Service runs even for a
        /// deselected case; errOccured stays false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool errOccured = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // Without selection no capture is stored, and ValidateTest reports Invalid.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> packetList = new List<QiPacket>();
                QiPacket qiPacket = new QiPacket(5, (byte)MsgCategory.EPT, (byte)AppFrameWork.MsgType.End_Power_Transfer, (byte)MsgCategory.EPT, false, false);
                // Payload 6 is the value the EPT reason check in ValidateSubTest compares against.
                qiPacket.payload = new List<byte>() { 6 };
                qiPacket.PreambleCount = 0;
                packetList.Add(qiPacket);
                // The tester is cleared and given the one-packet list before StartTestCase_V_1_3
                // begins the section run.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.TESTCASE_1, packetList);
                //  Start the FW application
                ObjComm.StartTestCase_V_1_3((int)Phase_Type.Power_transfer_Phase, CoilType.WPC_BPP, SectionID.POWER_S11_EPT, false);
                //  Perform user interactions as needed
                ObjComm.Pol_UserInteractions(TestAction.Place_Device, CoilType.WPC_BPP);
                // Removal follows placement immediately; both happen inside the capture window.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Device, CoilType.WPC_BPP);
                //  Wait for the test case to complete. 
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The messages collected after the wait are stored with the Default subtest and
                // BPP coil; only index 0 is validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.WPC_BPP));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return errOccured;
        }
        public override bool ValidateTest()
        {
            bool ntfStatus = false;
            // No stored capture means the parent result becomes Invalid with a hint to check the
            // setup.
            if (qIvalidationhelpers.Count > 0)
            {
                ntfStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Runs after the children are attached and passes the parent's current TestResult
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
        /// Prepares three children, numbered 1 to 3, for the reason, T-terminate and timing. A
        /// missing phase, PTH packet or EPT packet marks only child 1 Invalid and skips the rest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ntfStatus = false;
            try
            {
                QITestResult qi_eptBF_qIchild = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/bf packet", 1);
                QITestResult qIchild_Tterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 2);
                QITestResult qIChild_EPTPktTiming = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure timing of EPT/bf packet", 3);
                //  Verify expected QI messages
                QIPhaseControl Exp_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Power_transfer_Phase, 0, (int)Phase_Steps.EPT, AppFrameWork.MsgType.End_Power_Transfer);
                if (Exp_PT != null)
                {
                    // The PTH packet (index 1) must be present before the EPT packet is looked up
                    // with index 0.
                    QIMsg Power_Transfer_Pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Exp_PT, MsgType.PTH, 1);
                    if (Power_Transfer_Pkt != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Exp_PT, AppFrameWork.MsgType.End_Power_Transfer, 0);
                        if (Illegal_pkt != null)
                        {
                            //  Verify EPT packet
                            QIMsgElement msgelement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.EPT_REASON_TYPES);
                            // Child 1 is first mapped to the packet's global index and its start
                            // and stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qi_eptBF_qIchild, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            // A decoded reason of 6 passes; any other value marks child 1 Invalid.
                            if (msgelement.ParamValue == 6)
                            {
                                qi_eptBF_qIchild.UpdateTestResult(TestResult.PASS);
                                qi_eptBF_qIchild.UpdateTestDesc("Tester sent EPT/bf data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);
                            }
                            else
                            {
                                qi_eptBF_qIchild.UpdateTestResult(TestResult.Invalid);
                                qi_eptBF_qIchild.UpdateTestDesc("Tester unable to send EPT/bf data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);
                            }
                            qITest.AddTest(qi_eptBF_qIchild, true);
                            // Before veryfying T-terminate description : If the test is Invalidation test already tester has send
                            //  consecutive legal EPT packets via BSUT and the last EPT packet will be treated as Illegal_pkt
                            List<QIMsg> qiEPTpkts = Exp_PT.qIMsgs.FindAll(x => x.msgType == AppFrameWork.MsgType.End_Power_Transfer);
                            // From here on, the last EPT packet in the phase is the reference. For
                            // example, with two EPT packets at 200 and 500 the reference is the
                            // one at 500, and child 3 reads "Tester sent 2 consecutive EPT
                            // packets."
                            if (qiEPTpkts.Count > 0)
                                Illegal_pkt = qiEPTpkts.Last();
                            else
                                Illegal_pkt = null;
                            qIChild_EPTPktTiming.UpdateTestDesc("Tester sent " + qiEPTpkts.Count.ToString() + " consecutive EPT packets.", -1);
                            // The full EPT list and the limits 5000 and 3000 go to the helper,
                            // which records the timing verdict in child 3.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qIChild_EPTPktTiming, qiEPTpkts, 5000, 3000);
                            qITest.AddTest(qIChild_EPTPktTiming, true);

                            // This looks up the DV_FW_LEGACY phase relative to Exp_PT.index; if it
                            // is missing, child 2 is marked Invalid below.
                            QIPhaseControl Exp_FWLegacy = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.DV_FW_LEGACY, Exp_PT.index, 1, MsgType.Unknown);
                            if (Exp_FWLegacy != null)
                            {
                                // Each search keeps only messages that start after the reference
                                // EPT packet, and Find returns the first one or null.
                                QIMsg Legacy_CFG_FWImgInst = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.CFG_FWImageInstall && x.dStartTime > Illegal_pkt.dStartTime);
                                AssersionMsg qIAsserionMsgs = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.AstMSG_CoilVoltageCheckPeriod && x.dStartTime > Illegal_pkt.dStartTime);
                                // The coil-voltage assertion is preferred as the T-terminate
                                // source; without it the CFG_FWImageInstall message, possibly
                                // null, is used.
                                if (qIAsserionMsgs != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qIchild_Tterminate, qIAsserionMsgs, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    ObjComm.objhelper.GetT_terminate(qIchild_Tterminate, Legacy_CFG_FWImgInst, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                // Detach is the nearest earlier Switch_to_Digital_Ping state event
                                // before the CFG message's index, or null when no CFG message
                                // exists.
                                QIMsg Detach = Legacy_CFG_FWImgInst == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs,false, MsgType.Switch_to_Digital_Ping, MsgCategory.QIStateEvent, 0, Legacy_CFG_FWImgInst.iMsgInd);
                                double? CFG_time = Legacy_CFG_FWImgInst?.dStartTime;
                                double? Detach_time = Detach?.dStartTime ;
                                // A null on either side makes the difference null, so the
                                // comparison below is false and child 2 keeps what the helper set.
                                // For example, CFG at 90 and Detach at 20 give 70, which is
                                // greater than 60 and marks child 2 Invalid.
                                double? diff_time_Detch_CFG = CFG_time - Detach_time;
                                double ReductionTime = 60;
                                if (diff_time_Detch_CFG > ReductionTime)
                                {
                                    qIchild_Tterminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet", -1);
                                    qIchild_Tterminate.UpdateTestResult(TestResult.Invalid);
                                    // When Detach is present, child 2's index and timing are
                                    // remapped to span from the CFG message to Detach.
                                    if (Detach != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIchild_Tterminate, Legacy_CFG_FWImgInst.GlobalPktIndex, Legacy_CFG_FWImgInst.dStartTime, Detach.dStartTime);
                                }
                                // Child 2 is added in either case.
                                qITest.AddTest(qIchild_Tterminate, true);
                            }
                            else
                            {
                                // Without the DV_FW_LEGACY phase, no T-terminate measurement is
                                // attempted.
                                qIchild_Tterminate.UpdateTestDesc("BSUT didn't removed power signal", -1);
                                qIchild_Tterminate.UpdateTestResult(TestResult.Invalid);
                                qITest.AddTest(qIchild_Tterminate, true);
                            }
                        }
                        else
                        {
                            // An EPT packet was absent from the phase, so only child 1 is
                            // recorded.
                            qi_eptBF_qIchild.UpdateTestResult(TestResult.Invalid);
                            qi_eptBF_qIchild.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run", -1);
                            qITest.AddTest(qi_eptBF_qIchild, true);
                        }
                    }
                    else
                    {
                        // The PTH packet was not found, so the EPT checks are skipped.
                        qi_eptBF_qIchild.UpdateTestDesc("Tester unable to send EPT packets,Verify the setup and re run", -1);
                        qi_eptBF_qIchild.UpdateTestResult(TestResult.Invalid);
                        qITest.AddTest(qi_eptBF_qIchild, true);
                    }
                }
                else
                {
                    // The power transfer phase with an EPT step was not found.
                    qi_eptBF_qIchild.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run", -1);
                    qi_eptBF_qIchild.UpdateTestResult(TestResult.Invalid);
                    qITest.AddTest(qi_eptBF_qIchild, true);
                }

            }
            catch (Exception ex)
            {
                // Children attached before an exception remain on qITest, and the exception is
                // logged with the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return ntfStatus;
        }
        /// <summary>
        /// Lists what the capture wait watches for, PTH then End_Power_Transfer, with a text for
        /// the received and the not-yet-received state of each.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusElements = new List<StatusMessageElement>();
            StatusMessageElement SME_StartPowerTransfer = new StatusMessageElement(AppFrameWork.MsgType.PTH, false, 1, MsgDecodedEnum.PT_HEADER);
            SME_StartPowerTransfer.strReceivedExpData = "Tester establishes Communication with BSUT.";
            SME_StartPowerTransfer.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusElements.Add(SME_StartPowerTransfer);
            StatusMessageElement SME_EPT = new StatusMessageElement(AppFrameWork.MsgType.End_Power_Transfer, false, 2, MsgDecodedEnum.PT_HEADER);
            SME_EPT.strReceivedExpData = "Tester sent EPT/bf data packet.";
            SME_EPT.strNotreceivedExpData = "Tester yet to send EPT/bf, please adjust the coil!";
            statusElements.Add(SME_EPT);
            // The value 2 passed here equals the number of elements in the list.
            return new StatusMessage(statusElements, 2);
        }
    }
}
