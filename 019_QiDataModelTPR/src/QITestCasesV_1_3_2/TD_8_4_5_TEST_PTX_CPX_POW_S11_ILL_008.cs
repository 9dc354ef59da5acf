/*
 * Loops a single packet with a fixed header and five payload bytes, and judges from the captured
 * traffic how the unit under test responds during power transfer. ExecuteTestcase runs the tester
 * session and appends the capture to qIvalidationhelpers. ValidateTest consumes only the first
 * entry, so it depends on ExecuteTestcase having run. The two-argument ValidateTest locates the
 * power-transfer phase, the control error and the looped ILLlo packets, and records up to three
 * child results: control error, the looped packet, and T-terminate. AddStatusMsgs gives the
 * waiting step its progress texts.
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
    /// Reached through iTestCase. The constructor takes the object from
    /// QI_TesterCommCfg.GetTesterCommCfgObject(false) and an empty capture list, so ValidateTest
    /// before any run fails with a re-run hint.
    /// </summary>
    class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_008 : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Grows by one entry per selected run, yet only the first entry is ever validated.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_008()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool RetVal = false;
            // The session starts before the loop is armed. Stop_Service runs afterwards even when
            // the case is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // An unselected case sends and captures nothing, leaving the list empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> Loop = new List<QiPacket>();
                // A single-packet loop with header 0x55; PreambleCount is set to 0 on it.
                QiPacket packet = new QiPacket(5, 0, 0x55, 0, false, false);
                // These bytes reappear in validation: the expected 0x238EA1 and 0x53C6 are the
                // first three and the last two of them, in order, so edit both places together.
                packet.payload = new List<byte>() { 0x23, 0x8E, 0xA1, 0x53, 0xC6 };
                packet.PreambleCount = 0;
                Loop.Add(packet);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                // Registered before StartTestCase_V_1_3 so the loop exists when the case begins.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Empty, Loop);

                ObjComm.StartTestCase_V_1_3(5, CoilType.Primary, SectionID.TD_8_4_5, false, false, null, false, -1, true, 0, false, false, -1);

                //Minimize the qi software and monitor packets                                
                ObjComm.Pol_UserInteractions(TestAction.MinimizeQIApplication, CoilType.Primary, true, true, false);

                //Maximize the qi software
                ObjComm.Pol_UserInteractions(TestAction.MaximizeQIApplication, CoilType.Primary, true, true, false);

                //Wait until ending of the phase
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Read only after waitforvalidMsgs returns. The capture is stored with NOSUBTEST
                // and the primary coil for ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NOSUBTEST, CoilType.Primary));

            }

            ObjComm.Stop_Service(testCase.TestId, null, false);
            return RetVal;
        }

        public bool ValidateTest()
        {
            bool RetVal = false;
            // Only the first capture is judged. With none, the parent fails with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                RetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the parent's current TestResult back to it once the children are in
                // place.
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
                // The three children, numbered 1 to 3, are built first. Each is attached only
                // along the paths that reach it.
                QITestResult TR_CE = new QITestResult("TD_8_4_5 : Verify Control Error packet", 1);
                QITestResult TR_WPID = new QITestResult("TD_8_4_5 : Verify WPID packet", 2);
                QITestResult TR_Tterminate = new QITestResult("TD_8_4_5 : Verify T-terminate", 3);

                // verify if the BSU enters in to the Power Transfer Phase
                QIPhaseControl PTX_POW = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 20, MsgType.Empty);

                // The power-transfer phase (search arguments 0 and 20) gates every later check. If
                // it is missing, only a failed TR_CE is added.
                if (PTX_POW != null)
                {

                    // CE packet 
                    QIMsg CE = ObjComm.objhelper.GetExpectedPacketfromPhase(PTX_POW, MsgType.Control_Error, 1);
                    if (CE != null)
                    {
                        // The start and end timing are both the control error's start time.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TR_CE, CE.GlobalPktIndex, CE.dStartTime, CE.dStartTime);

                        // One control error in the phase is enough for TR_CE to pass.
                        TR_CE.UpdateTestResult(TestResult.A_Pass);   // Passed to move on for next test case
                        qITest.AddTest(TR_CE); // Test result added into Hierarchical structure

                        // The illegal phase is searched from the power-transfer phase's index
                        // onward.
                        QIPhaseControl PTX_Illegal = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Illegal, PTX_POW.index, 1, MsgType.Empty);

                        if (PTX_Illegal != null)
                        {
                            // Illegal / Undefined packet
                            QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PTX_Illegal, MsgType.ILLlo, 1);

                            if (Illegal_pkt != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TR_WPID, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);

                                // The start must fall strictly inside CE+2 to CE+8. For CE at
                                // 12.0, 17.0 passes while 20.0 fails. The code and CRC check below
                                // sets the result again.
                                if (Illegal_pkt.dStartTime < CE.dStartTime + 8 && Illegal_pkt.dStartTime > CE.dStartTime + 2)
                                    TR_WPID.UpdateTestResult(TestResult.A_Pass);
                                else
                                    TR_WPID.UpdateTestResult(TestResult.E_Fail_);

                                TR_WPID.UpdateTestDesc("Tester sent WPID packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS) + " Limits[ " + StaticHelpers.FormatTime(CE.dStartTime + 2, Units.SECONDS) + "~" + StaticHelpers.FormatTime(CE.dStartTime + 8, Units.SECONDS) + " ]");

                                //Count consecutive WPID/lo packets 
                                List<QIMsg> cnt = new List<QIMsg>();
                                // Reads the first stored capture, the same object ValidateTest()
                                // hands in. Messages after the control error are counted by type
                                // until the first MCD. Example: CE, ILLlo, ILLlo, MCD, ILLlo gives
                                // 2.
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

                                // The last counted packet becomes the reference for the checks
                                // below; with an empty list the first one found is kept.
                                Illegal_pkt = cnt.Count > 0 ? cnt.Last() : Illegal_pkt;

                                TR_WPID.UpdateTestDesc("Tester sent " + cnt.Count.ToString() + " consecutive WPID/lo packets.");
                                // The helper judges spacing across the collected packets using the
                                // two limits given.
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(TR_WPID, cnt, 5000, 3000);

                                QIMsgElement WPIDdatapkt = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.WPID_WPIDcode);
                                QIMsgElement WPIDCrcpkt = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.WPID_WPIDCRC);

                                // Both comparisons are evaluated because of the single &, and both
                                // must hold for a pass.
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

                                // Both searches look strictly after the last illegal packet: the
                                // first MCD, and the first MPP assertion.
                                QIMsg MCD = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.MCD && x.dStartTime > Illegal_pkt.dStartTime);
                                AssersionMsg MCC = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.MPP && x.dStartTime > Illegal_pkt.dStartTime);
                                if (MCD != null)
                                {
                                    // An MPP assertion selects the coil-voltage measurement of
                                    // T-terminate; otherwise the MCD is the end point.
                                    if (MCC != null)
                                        ObjComm.objhelper.GetT_terminatefromCoilVtg(TR_Tterminate, MCC, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    else
                                        ObjComm.objhelper.GetT_terminate(TR_Tterminate, MCD, Illegal_pkt, ObjComm.m_MeasurementObj);

                                    // Searches backward from the MCD's message index for a
                                    // configuration packet, which may not be found.
                                    QIMsg CFG = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.Packet, 0,MCD.iMsgInd);

                                    double time1 = MCD.dStartTime;
                                    double? time2 = CFG?.dStartTime;
                                    // With no CFG, diff2 is null, null > 60 is false, and nothing
                                    // changes. Example: MCD at 130.0 and CFG at 60.0 gives 70,
                                    // which is over 60, so the result fails. A CFG at 75.0 gives
                                    // 55 and passes through.
                                    double? diff2 = time1 - time2;
                                    double x2 = 60;
                                    if (diff2 > x2 & diff2 != null)
                                    {
                                        TR_Tterminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                        TR_Tterminate.UpdateTestResult(TestResult.E_Fail_);
                                        // Always true here, since diff2 was non-null. The span
                                        // mapped is from the MCD to the CFG.
                                        if (CFG != null)
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(TR_Tterminate, MCD.GlobalPktIndex, MCD.dStartTime, CFG.dStartTime);
                                    }
                                    qITest.AddTest(TR_Tterminate); // Test result added into Hierarchical structure

                                }
                                else
                                {
                                    // No MCD after the last illegal packet fails T-terminate.
                                    TR_Tterminate.UpdateTestDesc("BSUT didn't removed power signal");
                                    TR_Tterminate.UpdateTestResult(TestResult.E_Fail_);
                                    qITest.AddTest(TR_Tterminate); // Test result added into Hierarchical structure

                                }



                            }
                            else
                            {
                                // Illegal / Undefined packet
                                CE = PTX_POW.qIMsgs.Last();

                                // Fallback when the illegal phase holds no ILLlo. The last
                                // power-transfer message replaces CE as the reference. A
                                // Comm_received phase after the power-transfer index supplies an
                                // MCD, possibly null, which goes to the termination helper with
                                // the ILLhi message length.
                                QIPhaseControl pTXcomrecvd = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Comm_received, PTX_POW.index, 1, MsgType.Empty);
                                if (pTXcomrecvd != null)
                                {
                                    // Comm rcvd packet
                                    QIMsg comsrcvd_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(pTXcomrecvd, MsgType.MCD, 1);
                                    // TR_Tterminate is filled in by this helper from the reference
                                    // message, the MCD and the length.
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(TR_Tterminate, CE, comsrcvd_pkt, EnumHelper.GetMsgLengthfromEnum(MsgType.ILLhi));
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
                            // The same fallback applies when no illegal phase follows power
                            // transfer, and TR_WPID is never added here.
                            QIPhaseControl pTXcomrecvd = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Comm_received, PTX_POW.index, 1, MsgType.Empty);
                            if (pTXcomrecvd != null)
                            {
                                // Comm rcvd packet
                                QIMsg comsrcvd_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(pTXcomrecvd, MsgType.MCD, 1);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(TR_Tterminate, CE, comsrcvd_pkt, EnumHelper.GetMsgLengthfromEnum(MsgType.ILLhi));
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
                        // Without a control error the later checks are not attempted.
                        TR_CE.UpdateTestResult(TestResult.E_Fail_);
                        qITest.AddTest(TR_CE); // Test result added into Hierarchical structure
                    }

                }

                else
                {
                    // BSU not in  Power Transfer Phase
                    TR_CE.UpdateTestDesc("BSUT could not enter into Power Transfer phase with WPID/lo,Verify the setup and re run");
                    // Without a power-transfer phase, only TR_CE appears in the hierarchy.
                    TR_CE.UpdateTestResult(TestResult.E_Fail_);
                    qITest.AddTest(TR_CE); // Test result added into Hierarchical structure
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id. Children already added remain in qITest,
                // and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return RetVal;
        }

        /// <summary>
        /// Gives the wait two expected items in order: a control error, then an ILLlo. Each carries
        /// a text for when it has arrived and one for while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> evl = new List<StatusMessageElement>();

            StatusMessageElement Commestablished = new StatusMessageElement(MsgType.Control_Error, false, 1);
            Commestablished.strReceivedExpData = "Tester establishes Communication with BSUT.";
            Commestablished.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            evl.Add(Commestablished);

            StatusMessageElement pktReceived = new StatusMessageElement(MsgType.ILLlo, false, 2);
            pktReceived.strReceivedExpData = "Tester sent WPID/lo data packet.";
            pktReceived.strNotreceivedExpData = "Tester yet to send WPID/lo data packet, please adjust the coil!";
            evl.Add(pktReceived);
            // The list is handed to StatusMessage along with the count 2.
            return new StatusMessage(evl, 2);

        }
    }
}
