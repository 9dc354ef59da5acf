/*
 * Drives a Qi tester to send an illegal packet during power transfer and checks how the unit under
 * test reacts, then grades the captured traffic. ExecuteTestcase loads a one-packet loop into the
 * tester and starts the run. It asks the operator first for no shutdown and then to remove power,
 * and stores the captured messages in qIvalidationhelpers. ValidateTest reads that list, so it
 * must run afterwards. It grades three sub-results: a GPP packet in a power transfer phase, the
 * timing of the illegal packets that follow it, and the time until termination. AddStatusMsgs
 * tells the capture step which packets to watch for.
 */
using AppFrameWork;
using Newtonsoft.Json;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using static QiDataModelTPR.ModuleHelperTPR;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase so the framework can call ExecuteTestcase and then ValidateTest on the
    /// same instance; the two share state only through qIvalidationhelpers and
    /// testCase.TestResultObject.
    /// </summary>
    class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_011 : iTestCase
    {
        #region properties

        /// <summary>
        /// Backing field for ObjComm; every tester call, helper lookup and measurement in this
        /// class goes through this object.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;

        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Starts empty and gains one entry per selected run in ExecuteTestcase; validation only
        /// ever reads index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #endregion properties

        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_011()//Constructor
        {
            // Both fields are set here, so ExecuteTestcase can call ObjComm and add to the list
            // without null checks.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool iResult = false;
            // Started before the selection check so that the Stop_Service call at the end pairs
            // with it even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> listtmpexitpkts = new List<QiPacket>();
                // Builds the single packet the tester will loop: an illegal-type packet with a
                // one-byte zero payload and no preamble.
                QiPacket zeropkt = new QiPacket(5, 0, (byte)MsgType.Illegal_Packet, 0);
                zeropkt.payload = new List<byte>() { 0 };
                zeropkt.PreambleCount = 0;
                listtmpexitpkts.Add(zeropkt);
                // Clears what the previous test case left in the tester before the new loop list
                // is loaded.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.HOLD_FOR_SELECT_PACKETS, listtmpexitpkts);
                ObjComm.StartTestCase_V_1_3(5, CoilType.PRIMARY_COIL, SectionID.QINegoControl, false);
                // The order matters: the operator first keeps power on, then removes it, and
                // validation looks for termination after the illegal packets.
                ObjComm.Pol_UserInteractions(TestAction.NO_SHUTDOWN);
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_POWER);
                // Blocks while messages are captured, bounded by the three-minute timing
                // parameter, with AddStatusMsgs naming the packets to watch for.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the captured messages into a helper tagged DefaultState on the primary
                // coil; this is the entry ValidateTest reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DefaultState, CoilType.PRIMARY_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return iResult;
        }

        public bool ValidateTest()
        {
            bool iResult = false;

            /*
           Coil State:
                DefaultState, Assert Power Signal for coil 11,12. 
                Remove power signal.
           Validate Test: 
                Tester sends nego at 5 seconds
                Tester stops message transmission upon power signal removal within 1 minute
           */

            if (qIvalidationhelpers.Count > 0)
            {
                // Sub-results are added to TestResultObject inside the overload, and the overall
                // result it now holds is then written back through UpdateTestResult.
                iResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return iResult;
        }

        /// <summary>
        /// Validate the test results based on the captured QI messaages
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool iResult = false;
            try
            {
                // Three sub-results: tResultCE_1 records the GPP packet found in power transfer,
                // tResultCE_2 the illegal-packet timing, and tResultT1Term the termination timing.
                QITestResult tResultCE_1 = new QITestResult("TD_8_4_5 : Verify Control Error packet", 1), tResultCE_2 = new QITestResult("TD_8_4_5 : Verify Renegotiate packet", 1), tResultT1Term = new QITestResult("TD_8_4_5 : Verify T-terminate", 2);

                // Searches the captured phases from index 0 for a power transfer phase keyed on
                // Renegotiate; a null result fails the whole check at the final else branch.
                QIPhaseControl NegoPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 20, MsgType.Renegotiate);
                if (NegoPhase != null)
                {
                    // The first GPP packet in that phase is the time reference for the
                    // illegal-packet window and for filtering the later packets.
                    QIMsg isReceivedPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(NegoPhase, MsgType.GPP, 1);
                    if (isReceivedPkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tResultCE_1, isReceivedPkt.GlobalPktIndex, isReceivedPkt.dStartTime, isReceivedPkt.dStartTime);
                        tResultCE_1.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(tResultCE_1);

                        QIPhaseControl IlldPhase = null;
                        // For this DUT profile the illegal packets are looked for inside the power
                        // transfer phase itself instead of in a separate ILDP phase after it.
                        if (LordeLix.QIHelper._dutProfile == DutProfile.KitchenV1_3_V2)
                            IlldPhase = NegoPhase;
                        else
                            IlldPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ILDP, NegoPhase.index, 1, MsgType.Renegotiate);
                        if (IlldPhase != null)
                        {
                            QIMsg IlldPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(IlldPhase, MsgType.Illegal_Packet, 1);

                            if (IlldPacket != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(tResultCE_2, IlldPacket.GlobalPktIndex, IlldPacket.dStartTime, IlldPacket.dStartTime);

                                // Both bounds are strict and measured from the GPP start. For
                                // example, with GPP at 10.0 s, an illegal packet at 15.0 passes,
                                // while one at exactly 12.0 or 18.0 fails.
                                if ((IlldPacket.dStartTime < isReceivedPkt.dStartTime + 8) && (IlldPacket.dStartTime > isReceivedPkt.dStartTime + 2))
                                    tResultCE_2.UpdateTestResult(TestResult.PASS);
                                else
                                    tResultCE_2.UpdateTestResult(TestResult.FAIL);

                                tResultCE_2.UpdateTestDesc("Tester sent NEGO packet at " + StaticHelpers.FormatTime(IlldPacket.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(isReceivedPkt.dStartTime + 2) + "~" + StaticHelpers.FormatTime(isReceivedPkt.dStartTime + 8) + " ]");

                                //lets get the last consecutive nego packets
                                List<QIMsg> filteredpkts = new List<QIMsg>();
                                // Reads the list through qIvalidationhelpers[0], which is the
                                // helper the no-argument ValidateTest passes in. It collects every
                                // illegal packet after the GPP reference until the first TERM.
                                // Messages of other types are skipped, not treated as the end of
                                // the run.
                                foreach (QIMsg item in qIvalidationhelpers[0].qIMsgs)
                                {
                                    if (item.dStartTime > isReceivedPkt.dStartTime)
                                    {
                                        if (item.msgType != MsgType.TERM)
                                        {
                                            if (item.msgType == IlldPacket.msgType)
                                                filteredpkts.Add(item);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                                // From here on IlldPacket is the last illegal packet in the run,
                                // and T-terminate is measured from it. When the run is empty it
                                // stays the first illegal packet found in the phase.
                                if (filteredpkts.Count > 0)
                                    IlldPacket = filteredpkts.Last();
                                else
                                    IlldPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(IlldPhase, MsgType.Illegal_Packet, 1);

                                tResultCE_2.UpdateTestDesc("Tester sent " + filteredpkts.Count + " consecutive NEGO packets.");
                                // The spacing between the collected packets is judged by the
                                // helper against the two given limits, and its verdict is written
                                // into tResultCE_2.
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(tResultCE_2, filteredpkts, 5000, 3000);
                                qITest.AddTest(tResultCE_2);

                                //From the tester sent negopkts waiting for the terminate packet
                                QIMsg TerminateMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.TERM && x.dStartTime > IlldPacket.dStartTime);
                                //Qi1.3: Check to ensure that there is a power coil voltage drop
                                AssersionMsg drooppkt = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Coil_Voltage_Droop && x.dStartTime > IlldPacket.dStartTime);

                                // When a coil voltage droop follows the last illegal packet,
                                // T-terminate is measured from the droop. Otherwise it is measured
                                // from the TERM message; both are timed from IlldPacket.
                                if (TerminateMsg != null)
                                {
                                    if (drooppkt != null)
                                    {
                                        ObjComm.objhelper.GetT_terminatefromCoilVtg(tResultT1Term, drooppkt, IlldPacket, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                        ObjComm.objhelper.GetT_terminate(tResultT1Term, TerminateMsg, IlldPacket, ObjComm.m_MeasurementObj);

                                    // Finds the last Configuration message before the TERM by
                                    // message index. If none is found, the subtraction yields
                                    // null, the comparison is false, and no failure is added here.
                                    var PrevCFGPkt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.MSG, 0, TerminateMsg.iMsgInd);
                                    // For example, a TERM at 130 s after a CFG at 60 s gives 70,
                                    // which exceeds 60 and overrides the T-terminate result with
                                    // FAIL.
                                    if (TerminateMsg.dStartTime - PrevCFGPkt?.dStartTime > 60)
                                    {
                                        tResultT1Term.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                        tResultT1Term.UpdateTestResult(TestResult.FAIL);

                                        if (PrevCFGPkt != null)
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(tResultT1Term, TerminateMsg.GlobalPktIndex, TerminateMsg.dStartTime, PrevCFGPkt.dStartTime);
                                    }
                                    qITest.AddTest(tResultT1Term);
                                }
                                else
                                {
                                    // No TERM after the last illegal packet means power was never
                                    // removed, so the termination check fails.
                                    tResultT1Term.UpdateTestDesc("BSUT didn't removed power signal");
                                    tResultT1Term.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(tResultT1Term);
                                }

                            }
                            else
                            {
                                // No illegal packet was found in the phase, so the reference
                                // becomes the last message of the power transfer phase. In this
                                // path tResultCE_2 is never added to the results.
                                isReceivedPkt = NegoPhase.qIMsgs.Last();

                                // Looks for a TERM phase after the power transfer phase, starting
                                // at its index, and checks its TERM packet against the reference
                                // using the illegal packet's message length.
                                QIPhaseControl exitidleP = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TERM, NegoPhase.index, 1, MsgType.Renegotiate);
                                if (exitidleP != null)
                                {
                                    QIMsg termipkt = ObjComm.objhelper.GetExpectedPacketfromPhase(exitidleP, MsgType.TERM, 1);
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(tResultT1Term, isReceivedPkt, termipkt, EnumHelper.GetMsgLengthfromEnum(MsgType.Illegal_Packet));
                                }
                                else
                                {
                                    tResultT1Term.UpdateTestDesc("BSUT didn't removed power signal");
                                    tResultT1Term.UpdateTestResult(TestResult.FAIL);
                                }
                                qITest.AddTest(tResultT1Term);
                            }
                        }
                        else
                        {
                            // Same fallback as above, used when no ILDP phase follows the power
                            // transfer phase: termination is judged from the phase's last message.
                            isReceivedPkt = NegoPhase.qIMsgs.Last();

                            QIPhaseControl exitidleP = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TERM, NegoPhase.index, 1, MsgType.Renegotiate);
                            if (exitidleP != null)
                            {
                                QIMsg termipkt = ObjComm.objhelper.GetExpectedPacketfromPhase(exitidleP, MsgType.TERM, 1);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(tResultT1Term, isReceivedPkt, termipkt, EnumHelper.GetMsgLengthfromEnum(MsgType.Illegal_Packet));
                            }
                            else
                            {
                                tResultT1Term.UpdateTestDesc("BSUT didn't removed power signal");
                                tResultT1Term.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(tResultT1Term);
                        }
                    }
                    else
                    {
                        // The power transfer phase had no GPP packet, so only tResultCE_1 is
                        // recorded and the timing checks are skipped.
                        tResultCE_1.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        tResultCE_1.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(tResultCE_1);
                    }
                }
                else
                {
                    // Without a power transfer phase nothing else can be measured, so only this
                    // failure is recorded.
                    tResultCE_1.UpdateTestDesc("BSUT could not enter into Power Transfer phase with NEGO packet,Verify the setup and re run");
                    tResultCE_1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(tResultCE_1);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged with the test id. Sub-results added before it stay
                // in qITest, and the method still returns iResult.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return iResult;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgsList = new List<StatusMessageElement>();
            // Watched items in order: first the GPP packet, then the illegal packet. Each carries
            // the text shown when it has or has not yet been received.
            StatusMessageElement StatusMsgElement1 = new StatusMessageElement(MsgType.GPP, false, 1, MsgDecodedEnum.IGNORE);
            StatusMsgElement1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            StatusMsgElement1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsgsList.Add(StatusMsgElement1);
            StatusMessageElement StatusMsgElement2 = new StatusMessageElement(MsgType.Illegal_Packet, false, 2, MsgDecodedEnum.IGNORE);
            StatusMsgElement2.strReceivedExpData = "Tester sent NEGO data packet.";
            StatusMsgElement2.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            statusMsgsList.Add(StatusMsgElement2);
            // Wraps both elements for waitforvalidMsgs in ExecuteTestcase, passing 2 along with
            // the list of two watched packets.
            StatusMessage StatusMessage = new StatusMessage(statusMsgsList, 2);
            return StatusMessage;
        }
    }
}
