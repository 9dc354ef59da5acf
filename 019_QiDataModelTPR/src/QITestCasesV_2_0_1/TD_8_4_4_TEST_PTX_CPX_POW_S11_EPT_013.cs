/*
 * Runs a TD_8_4_4 power-transfer test in which the tester keeps sending a one-byte EPT control
 * packet and checks that the BSUT removes its power signal. ExecuteTestcase opens the tester
 * service, loops the packet, prompts the operator to remove and reapply the coil, waits for the
 * status messages defined in AddStatusMsgs, and stores the capture as one validation helper.
 * ValidateTest reads that first helper and fills three subtests: the packet's control value, the
 * count and spacing of consecutive EPT packets, and the time until power ends. ExecuteTestcase
 * must run first, since ValidateTest reports FAIL when no helper was stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_013 : iTestCase           
    {
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            set { m_ObjComm = value; }
            get { return m_ObjComm; }
        }
        
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            set { testObj = value; }
            get { return testObj; }
        }

        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            set { _qivalidation = value; }
            get { return _qivalidation; }
        }

        public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_013()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            var boolRes = false;
            // The service is opened with this test's id and closed with Stop_Service on both paths
            // of the selection check below.
            ObjComm.Start_Service(testCase.TestId, null, false,223);
            // A deselected case sends nothing and captures nothing, leaving qIvalidationhelpers
            // empty so a later ValidateTest takes its failure branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lspkts = new List<QiPacket>();
                QiPacket Packet1 = new QiPacket(5d, 0, 2, 0, false, false);
                // Payload byte 0x0E is 14, the control value ValidateTest requires from the
                // captured EPT packet.
                Packet1.payload = new List<byte>() { 0x0E };
                Packet1.PreambleCount = 0; //send 0 preamble
                lspkts.Add(Packet1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The single-packet list is looped in no-response mode before the test case starts
                // on the LC1e5mA coil in the power transfer phase.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.NO_RESPONSE_MODE, lspkts);
                ObjComm.StartTestCase_V_1_3(51, CoilType.LC1e5mA, SectionID.Power_Transfer_Phase, false, false, null, false, -1, true, 0, false, false, -1);

                //Prompt operator to remove
                ObjComm.Pol_UserInteractions(TestAction.REMOVE, CoilType.LC1e5mA, true, true, false);
                ObjComm.WaitFor(500); //Delay before prompting user to re-apply
                //Prompt oeprator to apply-back
                ObjComm.Pol_UserInteractions(TestAction.APPLY_BACK, CoilType.LC1e5mA, true, true, false);
        
                // Waits, bounded by the one-minute timing parameter, for the two status messages
                // AddStatusMsgs describes: CFG first, then EPT.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper is added per selected run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ID_First_Packet_Validation, CoilType.LC1e5mA));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return boolRes;
        }

        public bool ValidateTest()
        {
            var boolRes = false;
            // An empty list means nothing was captured, which is reported as FAIL with a hint to
            // check the setup.
            if (qIvalidationhelpers.Count > 0)
            {
                boolRes = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return boolRes;                     
        }
        /// <summary>
        /// Builds three subtests and adds each to qITest. Whenever the EPT phase, its CFG packet or
        /// its first EPT packet is not found, sub1Test is set to FAIL and added instead. Exceptions
        /// are written to the debug log with the test id and are not rethrown.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool boolRes = false;
            try
            {

                QITestResult sub1Test = new QITestResult("TD_8_4_4 : Verify EPT/ptxnfc packet", 1);
                QITestResult sub2test = new QITestResult("TD_8_4_4 : Verify T-terminate", 2);
                QITestResult sub3test = new QITestResult("TD_8_4_4 : Measure timing of EPT/ptxnfc packet", 3);
                var T2min = 0.0;
                // Locates the control-group phase containing a CTRL_EPT message, searching from
                // phase index 0; every later check is relative to this phase.
                var prevqiphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TYPE_CONTROL_GRPS, 0, 5, MsgType.CTRL_EPT);
               
                if (prevqiphase != null)
                {
                    // A CFG packet must be present in that phase before the EPT packet is judged;
                    // otherwise the tester is treated as not having sent EPT.
                    var cfgmsg = ObjComm.objhelper.GetExpectedPacketfromPhase(prevqiphase, MsgType.CTRL_CFG, 1);
                    if (cfgmsg != null)
                    {
                        var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(prevqiphase, MsgType.CTRL_EPT, 0);
                        if (Illegal_pkt != null)
                        {
                            var element = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Control_Value);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(sub1Test, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                            // 14 matches the 0x0E payload byte sent in ExecuteTestcase; any other
                            // value fails sub1Test.
                            if (element.ParamValue == 14)
                            {
                                sub1Test.UpdateTestResult(TestResult.PASS);
                                sub1Test.UpdateTestDesc("Tester sent EPT/ptxnfc data packet at " + Illegal_pkt.dStartTime.FormatTime(Units.MILLI));
                            }
                            else
                            {
                                sub1Test.UpdateTestResult(TestResult.FAIL);
                                sub1Test.UpdateTestDesc("Tester unable to send EPT/ptxnfc data packet at " + Illegal_pkt.dStartTime.FormatTime(Units.MILLI));
                            }
                            qITest.AddTest(sub1Test, true);

                            // From here Illegal_pkt is the last EPT in the phase rather than the
                            // first, so the power-removal time is measured from the final packet
                            // sent.
                            var eptmsgs = prevqiphase.qIMsgs.FindAll(x => x.msgType == MsgType.CTRL_EPT);
                            if (eptmsgs.Count > 0)
                                Illegal_pkt = eptmsgs.Last();
                            else

                                Illegal_pkt = null;
                            sub3test.UpdateTestDesc("Tester sent " + eptmsgs.Count + " consecutive EPT packets.");
                            // The timing check receives every EPT packet of the phase together
                            // with the limit 5000.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(sub3test, eptmsgs,5000);
                            qITest.AddTest(sub3test, true);

                            // Looks for a power-drive phase after the EPT phase, starting from its
                            // index; if none is found, sub2test fails as power not removed.
                            var curqiphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TYPE_POWER_DRIVE, prevqiphase.index, 1);
                            if (curqiphase != null)
                            {
                                // The first STA_CURRENT message and the first RX power-signal
                                // assertion after the final EPT both mark the end of power; the
                                // assertion is preferred when present and the message is the
                                // fallback.
                                var CommMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.STA_CURRENT && x.dStartTime > Illegal_pkt.dStartTime);
                                var CommMsgFW = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.ASSERTION_RXPOWERSIGNAL && x.dStartTime > Illegal_pkt.dStartTime);
                                if (CommMsgFW != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(sub2test, CommMsgFW, Illegal_pkt,ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    ObjComm.objhelper.GetT_terminate(sub2test, CommMsg, Illegal_pkt,ObjComm.m_MeasurementObj);
                                }
                                // The gap runs from the previous expected STA_SEP message to the
                                // STA_CURRENT message; if either is missing the gap is null and
                                // the limit check is skipped.
                                var lastmsg = CommMsg == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.STA_SEP, MsgCategory.EXPECTED, 0, CommMsg.iMsgInd);
                                var gap = (CommMsg?.dStartTime - lastmsg?.dStartTime);
                                // Example: STA_SEP at 10 and STA_CURRENT at 75, in dStartTime
                                // units, give a gap of 65, above 60, so sub2test becomes FAIL.
                                T2min = 60;
                                if (gap > T2min && gap != null)
                                {
                                    sub2test.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    sub2test.UpdateTestResult(TestResult.FAIL);
                                    if (lastmsg != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(sub2test, CommMsg.GlobalPktIndex, CommMsg.dStartTime, lastmsg.dStartTime);
                                }
                                qITest.AddTest(sub2test, true);

                            }
                            else
                            {
                                sub2test.UpdateTestDesc("BSUT didn't removed power signal");
                                sub2test.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(sub2test, true);
                            }
                        }
                        else
                        {
                            sub1Test.UpdateTestResult(TestResult.FAIL);
                            sub1Test.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                            qITest.AddTest(sub1Test, true);
                        }
                    }
                    else
                    {
                        sub1Test.UpdateTestDesc("Tester unable to send EPT packets,Verify the setup and re run");
                        sub1Test.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(sub1Test, true);
                    }
                }
                else
                {
                    sub1Test.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                    sub1Test.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(sub1Test, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
                boolRes = false;
            }
            return boolRes;
        }
        /// <summary>
        /// Describes the two messages the capture waits for: CFG tagged 1 and EPT tagged 2, each
        /// with operator text for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statuspingMsgElement = new StatusMessageElement(MsgType.CTRL_CFG, false, 1, MsgDecodedEnum.Comms_Established);
            statuspingMsgElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statuspingMsgElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";

            statusMessageElements.Add(statuspingMsgElement);

            StatusMessageElement statusEPT = new StatusMessageElement(MsgType.CTRL_EPT, false, 2, MsgDecodedEnum.Comms_Established);
            statusEPT.strReceivedExpData = "Tester sent EPT/ptxnfc data packet.";
            statusEPT.strNotreceivedExpData = "Tester yet to send EPT/ptxnfc, please adjust the coil!";

            statusMessageElements.Add(statusEPT);

            return new StatusMessage(statusMessageElements, 2);
        }
    }
}
