/*
 * Runs two wireless power test cases against a base station under test: each loads one looped
 * packet into the tester during power transfer, waits for captured traffic, then grades that
 * traffic into numbered sub-results. ExecuteTestcase must run first, because it fills
 * qIvalidationhelpers with the captured messages that ValidateTest reads. Only the first helper in
 * that list is graded. The outcome is recorded on the test's QITestResult entries rather than in
 * the boolean returns. The first case loops an End_Power_Transfer packet whose payload is a single
 * 0x00 byte; the second loops a packet of a randomly chosen reserved type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using PacketModuleLib;
using Newtonsoft.Json;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Loops an End_Power_Transfer packet with data 0x00 during power transfer, then checks three
    /// things: that the tester sent it, the spacing of the repeats, and how power removal followed.
    /// </summary>
    class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_001 : iTestCase
    {
        /// <summary>
        /// Tester configuration object taken from QI_TesterCommCfg.GetTesterCommCfgObject in the
        /// constructor; every tester call in this class goes through it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;

        private QiDataResultsModel.TestCaseDetails testObj = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Filled by ExecuteTestcase with at most one helper per run; it stays empty when the test
        /// is not selected, and ValidateTest then records FAIL.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new System.Collections.Generic.List<QIvalidationhelper>();
        }

        /// <summary>
        /// This function Implements the start of the Test case Eg: Config of ED,CC or ICFG with power transfer or without power transfer...
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bReturnValue = false;

            // Start_Service is paired with the Stop_Service call below, which runs whether or not
            // the test is selected.
            ObjComm.Start_Service(testCase.TestId);

            // Only a selected test drives the tester and captures messages.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lstQIpacket = new List<QiPacket>();
                QiPacket _qiNullPkt = new QiPacket(5, 0, (byte)MsgType.End_Power_Transfer, 0x00);
                // The single 0x00 byte set here is what ValidateTest later requires in the decoded
                // Data element for sub-test 1 to pass.
                _qiNullPkt.payload = new List<byte> { 0x00 };
                _qiNullPkt.PreambleCount = 0;
                lstQIpacket.Add(_qiNullPkt);

                // Previous test state is cleared before the new packet list is loaded for looping,
                // and the loop is configured before StartTestCase_V_1_3 begins the run.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Power_Transfer, lstQIpacket);
                ObjComm.StartTestCase_V_1_3(4, CoilType.RXCOIL, SectionID.POWER_TRANSFER_CONTRACT);
                ObjComm.Pol_UserInteractions(TestAction.Messaging, CoilType.RXCOIL);

                ObjComm.Pol_UserInteractions(TestAction.Null, CoilType.RXCOIL);
                //Validate message receiveds
                int totalExpectedMsgCount = 10;

                // Waits for up to 10 valid messages within the one-minute timing parameter, with
                // the status prompts from AddStatusMsgs shown while waiting.
                ObjComm.waitforvalidMsgs(totalExpectedMsgCount, ObjComm.QITimingParameters._1_MinutesDelay,
                    ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The captured messages are snapshotted into a helper tagged NoneSelected and
                // RXCOIL, which ValidateTest grades.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoneSelected, CoilType.RXCOIL));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return bReturnValue;
        }

        /// <summary>
        /// This function validates the testcase and implements the test result parameters of the Testcase...
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bReturnValue = false;

            int count = qIvalidationhelpers.Count;

            if (count > 0)//check for count of qIvalidationhelpers
            {
                bReturnValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the sub-tests are added, the test result object's own current TestResult
                // is written back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return bReturnValue;
        }

        /// <summary>
        /// Compare the obtained messages with ingerited qi message and update to the results
        /// </summary>
        /// <param name="qITest"></param>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bReturnValue = false;
            // Set to 60 before the detach check; the failure text for that check describes the
            // limit as one minute.
            double dlimittime = 0;

            try
            {
                // Sub-results are numbered 1 to 3, but only the ones reached on the path taken are
                // added to qITest.
                QITestResult testresult1 = new QITestResult("TD_8_4_4 : Verify EPT/null packet", 1);
                QITestResult testresult2 = new QITestResult("TD_8_4_4 : Verify T-terminate", 2);
                QITestResult testresult3 = new QITestResult("TD_8_4_4 : Measure timing of EPT/null packet", 3);

                QIPhaseControl _QIPhasePrevious = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Power_transfer_Phase, 0, 5, MsgType.End_Power_Transfer);
                if (_QIPhasePrevious != null)
                {
                    // The power transfer phase must also hold a Control_Error packet; otherwise
                    // sub-test 1 fails with the same text as when the phase is missing.
                    QIMsg _QiMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(_QIPhasePrevious, MsgType.Control_Error, 1);
                    if (_QiMsg != null)
                    {
                        var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(_QIPhasePrevious, MsgType.End_Power_Transfer, 0);

                        if (Illegal_pkt != null)
                        {
                            // Sub-test 1 passes only when this decoded Data value is exactly 0x00,
                            // and its index and timing are mapped from the first EPT found in the
                            // phase.
                            QIMsgElement data = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, AppFrameWork.MsgDecodedEnum.Data);

                            ModuleHelperTPR.Map_TestResult_Index_Timing(testresult1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            if (data.ParamValue == 0x00)
                            {
                                testresult1.UpdateTestResult(TestResult.PASS);
                                testresult1.UpdateTestDesc("Tester sent EPT/null data packet at " + (Illegal_pkt.dStartTime).FormatTime(), -1);
                            }
                            else
                            {
                                testresult1.UpdateTestResult(TestResult.FAIL);
                                testresult1.UpdateTestDesc("Tester unable to send EPT/null data packet at " + (Illegal_pkt.dStartTime).FormatTime(), -1);
                            }
                            qITest.AddTest(testresult1, true);

                            // Illegal_pkt is reassigned to the last End_Power_Transfer in the
                            // phase, so later power-removal searches start after the final EPT
                            // rather than the first.
                            var ListAllNullPkts = _QIPhasePrevious.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer);
                            if (ListAllNullPkts.Count > 0)
                                Illegal_pkt = ListAllNullPkts.Last();
                            else
                                Illegal_pkt = null;

                            testresult3.UpdateTestDesc("Tester sent " + ListAllNullPkts.Count.ToString() + " consecutive EPT packets.", -1);
                            // The EPT count goes into the description before the whole EPT list is
                            // passed to the consecutive-timing check with the values 5.0*1000 and
                            // 3.0*1000. The first EPT supplies the index and timing.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(testresult3, ListAllNullPkts, 5.0 * 1000, 3.0 * 1000);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testresult3, ListAllNullPkts.First().GlobalPktIndex, ListAllNullPkts.First().dStartTime, ListAllNullPkts.First().dStopTime);
                            qITest.AddTest(testresult3, true);

                            // Looks for a ping phase after the power transfer phase's index that
                            // carries Power_Transmitter_Data_Not_Available. Without it, sub-test 2
                            // fails as power not removed.
                            var _QIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Ping_Phase, _QIPhasePrevious.index, 1, MsgType.Power_Transmitter_Data_Not_Available);
                            if (_QIPhase != null)
                            {
                                // PTPkt is the first PowerRemoved message starting after the last
                                // EPT, and CoilvtgMsg the first firmware coil-voltage message
                                // after it. Either may be null.
                                var PTPkt = qIvalidationhelper.qIMsgs.Find(x => (x.msgType == MsgType.PowerRemoved) && (x.dStartTime > Illegal_pkt.dStartTime));

                                var CoilvtgMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (x.msgType == MsgType.MSG_CoilVoltage) && (x.dStartTime > Illegal_pkt.dStartTime));
                                // When a coil-voltage message exists, T-terminate is taken from
                                // it. Otherwise it falls back to the PowerRemoved packet.
                                if (CoilvtgMsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(testresult2, CoilvtgMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    ObjComm.objhelper.GetT_terminate(testresult2, PTPkt, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                //find cfg pkt
                                var cfgpkt = PTPkt == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, AppFrameWork.MsgCategory.TreatedMessage, 0, PTPkt.iMsgInd);
                                var dstoptime = PTPkt?.dStartTime;
                                var dstarttime1 = cfgpkt?.dStartTime;
                                // Both operands are nullable, so if either packet is missing the
                                // difference is null and the comparison below is false. Example:
                                // PowerRemoved at 75 and Configuration at 10 give 65, which
                                // exceeds 60.
                                var subtract = dstoptime - dstarttime1;
                                dlimittime = 60;
                                if (subtract > dlimittime)
                                {
                                    // A detach past the limit overwrites whatever description and
                                    // result the T-terminate helper set on sub-test 2.
                                    testresult2.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet", -1);
                                    testresult2.UpdateTestResult(TestResult.FAIL);
                                    if (cfgpkt != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresult2, PTPkt.GlobalPktIndex, PTPkt.dStartTime, cfgpkt.dStartTime);
                                }
                                qITest.AddTest(testresult2, true);
                            }
                            else
                            {
                                testresult2.UpdateTestDesc("BSUT didn't removed power signal", -1);
                                testresult2.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(testresult2, true);
                            }
                        }
                        else
                        {
                            testresult1.UpdateTestResult(TestResult.FAIL);
                            testresult1.UpdateTestDesc("Tester unable to send EPT packets,Verify the setup and re run", -1);
                            qITest.AddTest(testresult1, true);
                        }
                    }
                    else
                    {
                        testresult1.UpdateTestDesc("Tester unable to send EPT packets,Verify the setup and re run", -1);
                        testresult1.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(testresult1, true);
                    }
                }
                else
                {
                    testresult1.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run", -1);
                    testresult1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(testresult1, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged with the test id, so sub-results already added to
                // qITest stay, and the later ones are missing.
                FWAppObj.FWHost.WriteToDebugLogger(default(DebugModeType), testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }

            return bReturnValue;
        }

        /// <summary>
        /// This function creates status message items and returns to status message
        /// </summary>
        /// <returns>list of status_message</returns>

        public StatusMessage AddStatusMsgs()
        {
            // Builds two prompts for the wait loop, each with a received and a not-received text:
            // Control_Error with order 1 and End_Power_Transfer with order 2. The StatusMessage is
            // built with 2.
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement statusMessageEl = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.ERROR_MESSAGE);
            statusMessageEl.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageEl.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMsgs.Add(statusMessageEl);
            statusMessageEl = new StatusMessageElement(MsgType.End_Power_Transfer, false, 2, MsgDecodedEnum.ERROR_MESSAGE);
            statusMessageEl.strReceivedExpData = "Tester sent EPT/null data packet.";
            statusMessageEl.strNotreceivedExpData = "Tester yet to send EPT/null, please adjust the coil!";
            lstStatusMsgs.Add(statusMessageEl);
            return new StatusMessage(lstStatusMsgs, 2);
        }
    }

    /// <summary>
    /// Loops one randomly chosen reserved packet type with random payload during power transfer. It
    /// checks that a Control_Error was seen, how many reserved packets were sent, and when the
    /// first one came relative to that Control_Error.
    /// </summary>
    class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_018 : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;

        private QiDataResultsModel.TestCaseDetails testObj = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Set in ExecuteTestcase before AddStatusMsgs reads First(). If AddStatusMsgs ran while
        /// the list was still empty, First() would throw InvalidOperationException.
        /// </summary>
        List<MsgType> randomReservedPacket = new List<MsgType>();


        public TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_018()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new System.Collections.Generic.List<QIvalidationhelper>();
        }

        /// <summary>
        /// This function Implements the start of the Test case Eg: Config of ED,CC or ICFG with power transfer or without power transfer...
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bReturnValue = false;

            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                //create the reserved pkts
                randomReservedPacket = ObjComm.objhelper.getRandomReservedPacket(1);
                List<QiPacket> lstQIpacket = new List<QiPacket>();
                QiPacket _qiNullPkt = new QiPacket(5, 0, (byte)randomReservedPacket.First(), 0);
                // The payload is appended from UpdatePayload for the chosen type, and the two
                // flags set below turn on random and random-reserved payloads.
                _qiNullPkt.payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomReservedPacket.First()));
                _qiNullPkt.PreambleCount = 0;
                _qiNullPkt.enableRandomPayload = true;
                _qiNullPkt.enableRandomReservedPayload = true;
                lstQIpacket.Add(_qiNullPkt);
                
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Power_Transfer, lstQIpacket);
                ObjComm.StartTestCase_V_1_3(6, CoilType.RXCOIL, SectionID.POWER_TRANSFER_CONTRACT);
                ObjComm.Pol_UserInteractions(TestAction.Messaging, CoilType.RXCOIL);

                ObjComm.Pol_UserInteractions(TestAction.Null, CoilType.RXCOIL);
                //Validate message receiveds
                int totalExpectedMsgCount = 10;

                // Here the wait limit is the literal 180, where the first case uses the one-minute
                // timing parameter.
                ObjComm.waitforvalidMsgs(totalExpectedMsgCount, 180,
                    ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoneSelected
                    , CoilType.RXCOIL));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bReturnValue;
        }

        /// <summary>
        /// This function validates the testcase and implements the test result parameters of the Testcase...
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bReturnValue = false;

            int count = qIvalidationhelpers.Count;

            if (count > 0)//check for count of qIvalidationhelpers
            {
                bReturnValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return bReturnValue;
        }

        /// <summary>
        /// Compare the obtained messages with ingerited qi message and update to the results
        /// </summary>
        /// <param name="qITest"></param>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bReturnValue = false;

            QITestResult testresult1 = new QITestResult("TD_8_4_6 : Verify Reserved Packet", 1);
            QITestResult testresult2 = new QITestResult("TD_8_4_6 : Verify Control Error Packet", 2);
            QITestResult testresult3 = new QITestResult("TD_8_4_6 : Measure timing of Reserved packet ", 3);

            try
            {
                QIPhaseControl _QIPhasePrevious = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, AppFrameWork.Phase_Type.Power_transfer_Phase, MsgType.Power_Transmitter_Data_Not_Available);
                if (_QIPhasePrevious != null)
                {
                    // Reserved packets are matched by enum name containing "Reserved", so every
                    // reserved type in the phase counts, not only the chosen one.
                    var lstRes = _QIPhasePrevious.qIMsgs.FindAll(x => x.msgType.ToString().Contains("Reserved"));
                    // Without a Control_Error in the phase, only sub-test 2 is added, as FAIL.
                    var PTPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(_QIPhasePrevious, MsgType.Control_Error, 1);
                    if (PTPkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresult2, PTPkt.GlobalPktIndex, PTPkt.dStartTime, PTPkt.dStartTime);
                        testresult2.UpdateTestResult(TestResult.PASS);
                        // Five or more reserved packets pass sub-test 1. Fewer set
                        // default(TestResult), the enum's zero value, and the count is still
                        // written to the description.
                        if (lstRes.Count >= 5)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testresult1, lstRes.First().GlobalPktIndex, lstRes.First().dStartTime, lstRes.First().dStartTime);
                            testresult1.UpdateTestResult(TestResult.PASS);
                        }
                        else
                            testresult1.UpdateTestResult(default(TestResult));
                        testresult1.UpdateTestDesc("Tester sent " + lstRes.Count.ToString() + " Reserved packets", -1);
                        if (lstRes.Count > 0)
                        {

                            // The first reserved packet must start strictly between Control_Error
                            // start +2 and +8. Example: a Control_Error at 100 gives the window
                            // 102 to 108, so 104.5 passes and 101 fails.
                            if ((lstRes.First().dStartTime < (PTPkt.dStartTime + 8)) && (lstRes.First().dStartTime > (PTPkt.dStartTime + 2)))
                                testresult3.UpdateTestResult(TestResult.PASS);
                            else
                                testresult3.UpdateTestResult(TestResult.FAIL);

                            testresult3.UpdateTestDesc("Tester sent Reserved packet at " + lstRes.First().dStartTime.FormatTime() +
                                " Limits[ " + (PTPkt.dStartTime + 2.0).FormatTime() + "~" + (PTPkt.dStartTime + 8.0).FormatTime() + " ]", -1);
                            // After the window check, the full reserved list is also passed to the
                            // consecutive-timing check with the values 5.0*1000 and 3.0*1000.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(testresult3, lstRes, 5.0*1000, 3.0*1000);

                        }
                        else
                        {
                            testresult3.UpdateTestResult(TestResult.FAIL);
                            testresult3.UpdateTestDesc("Tester failed to send Reserved Packet .", -1);
                        }
                        // All three sub-results are added in order only on this path.
                        qITest.AddTest(testresult1, true);
                        qITest.AddTest(testresult2, true);
                        qITest.AddTest(testresult3, true);
                    }
                    else
                    {
                        testresult2.UpdateTestResult(TestResult.FAIL);
                        testresult2.UpdateTestDesc("Tester failed to send Control error Packet .", -1);
                        qITest.AddTest(testresult2, true);
                    }
                }
                else
                {
                    // When the power transfer phase is not found, only sub-test 2 is added, as
                    // FAIL.
                    testresult2.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Random Reserved Packets packets.", -1);
                    testresult2.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(testresult2, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and sub-results not yet added are dropped.
                FWAppObj.FWHost.WriteToDebugLogger(default(DebugModeType), testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }


            return bReturnValue;
        }
        /// <summary>
        /// This function creates status message items and returns to status message
        /// </summary>
        /// <returns>list of status_message</returns>

        public StatusMessage AddStatusMsgs()
        {
            // Same two-prompt layout as the first case, but the second element watches the chosen
            // reserved type and names it in both texts.
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement statusMessageEl = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.ERROR_MESSAGE);
            statusMessageEl.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageEl.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMsgs.Add(statusMessageEl);
            statusMessageEl = new StatusMessageElement(randomReservedPacket.First(), false, 2, MsgDecodedEnum.ERROR_MESSAGE);
            statusMessageEl.strReceivedExpData = string.Format("Tester sent {0} data packet.", randomReservedPacket.First());
            statusMessageEl.strNotreceivedExpData = string.Format("Tester yet to send {0} data packet, please adjust the coil!", randomReservedPacket.First());
            lstStatusMsgs.Add(statusMessageEl);
            return new StatusMessage(lstStatusMsgs, 2);
        }
    }
}
