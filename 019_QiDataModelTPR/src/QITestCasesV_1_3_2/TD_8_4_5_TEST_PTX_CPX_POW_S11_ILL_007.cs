/*
 * Loops one packet with a fixed header and five payload bytes from the tester, captures the
 * traffic, and then judges from the capture how the unit under test reacts once it is in power
 * transfer. ExecuteTestcase drives the hardware session and appends the capture to
 * qIvalidationhelpers. ValidateTest reads only the first stored capture, so it must run after
 * ExecuteTestcase. The two-argument ValidateTest walks the capture phase by phase and adds up to
 * three child results to the parent result: control error, the looped packet, and T-terminate.
 * AddStatusMsgs supplies the progress texts used while ExecuteTestcase waits for messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Timers;
using System.Net.Sockets;
using AppFrameWork;
using PacketModuleLib;
using System.Runtime.CompilerServices;
using System.Drawing.Imaging;
using QiDataResultsModel;
using System.Runtime.Remoting.Messaging;
using System.Reflection.Emit;
using System.Security.Cryptography.X509Certificates;
using System.CodeDom;
using System.IO.Compression;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Used through iTestCase. The constructor binds to the object from
    /// QI_TesterCommCfg.GetTesterCommCfgObject(false) and starts with an empty capture list, so
    /// calling ValidateTest without a run reports a capture failure.
    /// </summary>
    class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_007 : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// ExecuteTestcase adds one entry per selected run, but validation reads only index 0.
        /// Running the same instance twice therefore still validates the first capture.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_007()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool RetVal = false;
            // The session is opened before anything is armed. Stop_Service below runs whether or
            // not the case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // For an unselected case nothing is sent or captured, so the list stays empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> Loop = new List<QiPacket>();
                // The loop holds exactly this one packet, with header 0x54 and PreambleCount
                // forced to 0.
                QiPacket packet = new QiPacket(5, 0, 0x54, 0, false, false);
                // Validation later expects decoded values 0x238EA1 and 0x53C6. Those are these
                // same bytes, taken as a group of three and a group of two in order, so change
                // both places together.
                packet.payload = new List<byte>() { 0x23, 0x8E, 0xA1, 0x53, 0xC6 };
                packet.PreambleCount = 0;
                Loop.Add(packet);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The packet list is registered before StartTestCase_V_1_3 begins the case, so it
                // is already in place when the run starts.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Empty, Loop);

                ObjComm.StartTestCase_V_1_3(5, CoilType.Primary, SectionID.TD_8_4_5, false, false, null, false, -1, true, 0, false, false, -1);

                //Minimize the qi software and monitor packets                                
                ObjComm.Pol_UserInteractions(TestAction.MinimizeQIApplication, CoilType.Primary, true, true, false);

                //Maximize the qi software
                ObjComm.Pol_UserInteractions(TestAction.MaximizeQIApplication, CoilType.Primary, true, true, false);

                //Wait until ending of the phase
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The messages are read only after waitforvalidMsgs returns. They are stored with
                // NOSUBTEST and the primary coil, and this entry is what ValidateTest consumes.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NOSUBTEST, CoilType.Primary));

            }

            ObjComm.Stop_Service(testCase.TestId, null, false);
            return RetVal;
        }

        public bool ValidateTest()
        {
            bool RetVal = false;
            // Only the first capture is judged. With none, the parent is failed with a hint to
            // re-run.
            if (qIvalidationhelpers.Count > 0)
            {
                RetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the parent's own current TestResult after the child results have been
                // added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.E_Fail_);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return RetVal;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool RetVal = false;

            try
            {
                // All three child results are created up front. Each is added to qITest only on
                // the paths that reach it, so an early failure leaves the later ones out of the
                // hierarchy.
                QITestResult TR_CE = new QITestResult("TD_8_4_5 : Verify Control Error packet", 1);
                QITestResult TR_WPID = new QITestResult("TD_8_4_5 : Verify WPID packet", 2);
                QITestResult TR_Tterminate = new QITestResult("TD_8_4_5 : Verify T-terminate", 3);

                // verify if the BSU enters in to the Power Transfer Phase
                QIPhaseControl PTX_POW = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 20, MsgType.Empty);

                // Every later check hangs on finding a power-transfer phase (search arguments 0
                // and 20). Without one, only TR_CE is added, as a failure.
                if (PTX_POW != null)
                {

                    // CE packet 
                    QIMsg CE = ObjComm.objhelper.GetExpectedPacketfromPhase(PTX_POW, MsgType.Control_Error, 1);
                    if (CE != null)
                    {
                        // The start and end timing are both set to the control error's start time.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TR_CE, CE.GlobalPktIndex, CE.dStartTime, CE.dStartTime);

                        // TR_CE passes as soon as any control error exists in the phase.
                        TR_CE.UpdateTestResult(TestResult.A_Pass);   // Passed to move on for next test case
                        qITest.AddTest(TR_CE); // Test result added into Hierarchical structure

                        // The illegal phase is searched starting from the power-transfer phase's
                        // index.
                        QIPhaseControl PTX_Illegal = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Illegal, PTX_POW.index, 1, MsgType.Empty);

                        if (PTX_Illegal != null)
                        {
                            // Illegal / Undefined packet
                            QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PTX_Illegal, MsgType.ILLhi, 1);

                            if (Illegal_pkt != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TR_WPID, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);

                                // The start must lie strictly between CE+2 and CE+8. With CE at
                                // 40.0, 45.0 passes and 42.0 fails. This result is set again by
                                // the code and CRC check further down.
                                if (Illegal_pkt.dStartTime < CE.dStartTime + 8 && Illegal_pkt.dStartTime > CE.dStartTime + 2)
                                    TR_WPID.UpdateTestResult(TestResult.A_Pass);
                                else
                                    TR_WPID.UpdateTestResult(TestResult.E_Fail_);

                                TR_WPID.UpdateTestDesc("Tester sent WPID packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS) + " Limits[ " + StaticHelpers.FormatTime(CE.dStartTime + 2, Units.SECONDS) + "~" + StaticHelpers.FormatTime(CE.dStartTime + 8, Units.SECONDS) + " ]");

                                //Count consecutive WPID/hi packets 
                                List<QIMsg> cnt = new List<QIMsg>();
                                // Walks the first stored capture, which is the same object
                                // ValidateTest() passes in. Only messages after the control error
                                // count, and the first MCD stops the scan. Example: ILLhi, ILLhi,
                                // CE, ILLhi, MCD, ILLhi gives 3, and the ILLhi after the MCD is
                                // not counted.
                                foreach (QIMsg obj in qIvalidationhelpers[0].qIMsgs)
                                {
                                    if (obj.dStartTime > CE.dStartTime)
                                    {
                                        if (obj.msgType == MsgType.MCD)
                                            break;
                                        else if (obj.msgType == Illegal_pkt.msgType)
                                            cnt.Add(obj);
                                    }
                                }

                                // From here on, the last counted packet is the reference. If none
                                // was counted, the first illegal packet found stays.
                                Illegal_pkt = cnt.Count > 0 ? cnt.Last() : Illegal_pkt;

                                TR_WPID.UpdateTestDesc("Tester sent " + cnt.Count.ToString() + " consecutive WPID/hi packets.");
                                // Timing between the collected packets is judged by the helper,
                                // with the two limits given here.
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(TR_WPID, cnt, 5000, 3000);

                                QIMsgElement WPIDdatapkt = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.WPID_WPIDcode);
                                QIMsgElement WPIDCrcpkt = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.WPID_WPIDCRC);


                                // The single & evaluates both comparisons, and the pass needs both
                                // the decoded code and the CRC to match the looped payload.
                                if (WPIDdatapkt.ParamValue == 0x238EA1 & WPIDCrcpkt.ParamValue == 0x53C6) //2330273&21446
                                {
                                    TR_WPID.UpdateTestResult(TestResult.A_Pass);
                                    TR_WPID.UpdateTestDesc("Tester sent WPID data packet is 0x" + WPIDdatapkt.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                                    TR_WPID.UpdateTestDesc("Tester sent WPID packet With CRC value 0x" + WPIDCrcpkt.ParamValue.ToString("X"));
                                }
                                else
                                {
                                    TR_WPID.UpdateTestResult(TestResult.E_Fail_);
                                    TR_WPID.UpdateTestDesc("Tester sent WPID data packet is 0x" + WPIDdatapkt.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                                    TR_WPID.UpdateTestDesc("Tester sent WPID packet With CRC value 0x" + WPIDCrcpkt.ParamValue.ToString("X"));
                                }
                                qITest.AddTest(TR_WPID); // Test result added into Hierarchical structure

                                // Both searches look strictly after the last illegal packet. MCD
                                // is the first such MCD message, and MCC is the first MPP
                                // assertion.
                                QIMsg MCD = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.MCD && x.dStartTime > Illegal_pkt.dStartTime);
                                AssersionMsg MCC = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.MPP && x.dStartTime > Illegal_pkt.dStartTime);
                                if (MCD != null)
                                {
                                    // When an MPP assertion exists, T-terminate is taken from coil
                                    // voltage; otherwise it is measured up to the MCD.
                                    if (MCC != null)
                                        ObjComm.objhelper.GetT_terminatefromCoilVtg(TR_Tterminate, MCC, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    else
                                        ObjComm.objhelper.GetT_terminate(TR_Tterminate, MCD, Illegal_pkt, ObjComm.m_MeasurementObj);

                                    // Looks back from the MCD's message index for a configuration
                                    // packet, which may not exist.
                                    QIMsg CFG = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.Packet, 0,MCD.iMsgInd);

                                    double time1 = MCD.dStartTime;
                                    double? time2 = CFG?.dStartTime;
                                    // If CFG is null, diff2 is null, null > 60 is false, and the
                                    // check is skipped. Example: MCD at 95.0 with CFG at 30.0
                                    // gives 65, which is over 60, so TR_Tterminate fails. A CFG at
                                    // 40.0 gives 55 and leaves the result as is.
                                    double? diff2 = time1 - time2;
                                    double x2 = 60;
                                    if (diff2 > x2 & diff2 != null)
                                    {
                                        TR_Tterminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                        TR_Tterminate.UpdateTestResult(TestResult.E_Fail_);
                                        // CFG cannot be null inside this branch, because diff2 was
                                        // non-null. The mapped span runs from the MCD to the CFG.
                                        if (CFG != null)
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(TR_Tterminate, MCD.GlobalPktIndex, MCD.dStartTime, CFG.dStartTime);

                                    }
                                    qITest.AddTest(TR_Tterminate); // Test result added into Hierarchical structure

                                }
                                else
                                {
                                    // No MCD after the last illegal packet means power was never
                                    // seen to stop, so T-terminate fails.
                                    TR_Tterminate.UpdateTestDesc("BSUT didn't removed power signal");
                                    TR_Tterminate.UpdateTestResult(TestResult.E_Fail_);
                                    qITest.AddTest(TR_Tterminate); // Test result added into Hierarchical structure

                                }



                            }
                            else
                            {
                                // Illegal / Undefined packet
                                CE = PTX_POW.qIMsgs.Last();

                                // Fallback when the illegal phase holds no ILLhi. The last message
                                // of the power-transfer phase replaces CE as the reference, and a
                                // Comm_received phase is searched after the power-transfer index.
                                // Its MCD, possibly null, goes to the termination check together
                                // with the ILLlo message length.
                                QIPhaseControl pTXcomrecvd = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Comm_received, PTX_POW.index, 1, MsgType.Empty);
                                if (pTXcomrecvd != null)
                                {
                                    // Comm rcvd packet
                                    QIMsg comsrcvd_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(pTXcomrecvd, MsgType.MCD, 1);
                                    // The helper sets TR_Tterminate from the reference message,
                                    // the MCD and the given length.
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(TR_Tterminate, CE, comsrcvd_pkt, EnumHelper.GetMsgLengthfromEnum(MsgType.ILLlo));
                                }
                                else
                                {
                                    TR_Tterminate.UpdateTestDesc("BSUT didn't removed power signal");
                                    TR_Tterminate.UpdateTestResult(TestResult.E_Fail_);
                                }
                                qITest.AddTest(TR_Tterminate); // Test result added into Hierarchical structure

                            }
                        }
                        else
                        {
                            // Illegal / Undefined packet
                            CE = PTX_POW.qIMsgs.Last();
                            // Same fallback when no illegal phase follows power transfer at all,
                            // so TR_WPID is never added on this path.
                            QIPhaseControl pTXcomrecvd = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Comm_received, PTX_POW.index, 1, MsgType.Empty);
                            if (pTXcomrecvd != null)
                            {
                                // Comm rcvd packet
                                QIMsg comsrcvd_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(pTXcomrecvd, MsgType.MCD, 1);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(TR_Tterminate, CE, comsrcvd_pkt, EnumHelper.GetMsgLengthfromEnum(MsgType.ILLlo));
                            }
                            else
                            {
                                TR_Tterminate.UpdateTestDesc("BSUT didn't removed power signal");
                                TR_Tterminate.UpdateTestResult(TestResult.E_Fail_);
                            }
                            qITest.AddTest(TR_Tterminate); // Test result added into Hierarchical structure

                        }

                    }
                    else
                    {
                        // CE packet not present in  Power Transfer Phase
                        TR_CE.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        // Without a control error nothing further is checked.
                        TR_CE.UpdateTestResult(TestResult.E_Fail_);
                        qITest.AddTest(TR_CE); // Test result added into Hierarchical structure
                    }

                }

                else
                {
                    // BSU not in  Power Transfer Phase
                    TR_CE.UpdateTestDesc("BSUT could not enter into Power Transfer phase with WPID/hi,Verify the setup and re run");
                    // Without a power-transfer phase, only TR_CE is reported.
                    TR_CE.UpdateTestResult(TestResult.E_Fail_);
                    qITest.AddTest(TR_CE); // Test result added into Hierarchical structure
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id. Child results added before the throw
                // stay in qITest, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return RetVal;
        }

        /// <summary>
        /// Lists two expected items for the wait, a control error first and then an ILLhi, each
        /// with one text for when it has arrived and one for while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> evl = new List<StatusMessageElement>();

            StatusMessageElement Commestablished = new StatusMessageElement(MsgType.Control_Error, false, 1);
            Commestablished.strReceivedExpData = "Tester establishes Communication with BSUT.";
            Commestablished.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            evl.Add(Commestablished);

            StatusMessageElement pktReceived = new StatusMessageElement(MsgType.ILLhi, false, 2);
            pktReceived.strReceivedExpData = "Tester sent WPID/hi data packet.";
            pktReceived.strNotreceivedExpData = "Tester yet to send WPID/hi data packet, please adjust the coil!";
            evl.Add(pktReceived);
            // The list and the count 2 are passed together to StatusMessage.
            return new StatusMessage(evl, 2);

        }
    }

}
