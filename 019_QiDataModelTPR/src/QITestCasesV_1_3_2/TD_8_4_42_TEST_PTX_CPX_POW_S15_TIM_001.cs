/*
 * Runs a Qi power-transfer-phase test in which the tester repeatedly sends a DSR/Poll packet, then
 * checks when it appears and how quickly the device responds. ExecuteTestcase opens the service
 * and queues the looping packet. It then starts the test case, communication and power, waits for
 * status messages, and stores the captured messages in the shared validation list. ValidateTest
 * reads only the first stored entry and adds sub-results for the power transfer phase, the DSR
 * packet's placement and spacing, and the response time of the first five DSR packets. If the list
 * is empty, ValidateTest records a setup failure instead.
 */
#region Namespaces

using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using LordeLix;
using TelroTraTPR;
using QiDataResultsModel;

#endregion

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    // TD_8_4_42   : 15.58
    internal class TD_8_4_42_TEST_PTX_CPX_POW_S15_TIM_001 : iTestCase
    {
        #region < Private Members >

        /// <summary>
        /// Created in the constructor with GetTesterCommCfgObject(false); every tester call in this
        /// class goes through this object.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one entry per selected run, and ValidateTest only reads the
        /// entry at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion

        #region < Public Data Members >

        /// <summary>
        /// Must be set before ExecuteTestcase or ValidateTest runs, since both dereference TestId
        /// and TestResultObject without a null check.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #endregion

        #region < Constructors >

        public TD_8_4_42_TEST_PTX_CPX_POW_S15_TIM_001()
        {
            // Init members
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Created here so the Add in ExecuteTestcase and the Count in ValidateTest never meet
            // a null list.
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region < Execute >

        /// <summary>
        /// The returned status stays false on every path; the real verdict is written into the test
        /// result objects during validation.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Paired with Stop_Service below, which runs whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId);

            // When the test is not selected, nothing is sent or captured, so the validation list
            // gains no entry from this run.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The two branches are the same except that this one passes extra DPING-derived
                // bytes to StartTestCase_V_1_3.
                if (QIHelper.QIAppmode == QIAppMode.guidAppQiPowerTransmitter)
                {
                    List<QiPacket> LstPackets = new List<QiPacket>();
                    // The payload byte 0x33 equals 51, the value ValidateTest passes when it looks
                    // up the RP_DSR message.
                    QiPacket qiPacket = new QiPacket(3, 00, (byte)PacketType.RP_DSR, 00, false, false);
                    qiPacket.payload = new List<byte>() { 0x33 };
                    qiPacket.PreambleCount = 0;
                    LstPackets.Add(qiPacket);

                    // Clears the previous test case before the new packet list is handed to the
                    // loop timer.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, 0, LstPackets);

                    //General Settings (TD_8_4_42_General_Settings)
                    CoilType CoilAInUse = CoilType.COIL_A;

                    List<byte> dveenc = new List<byte> { };
                    // The decoded bytes replace the empty list created above, and two further
                    // bytes, 0x03 then 0x00, are appended before the list is passed on.
                    dveenc = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.DPING, -1);
                    dveenc.Add(0x03);
                    dveenc.Add(0x00);
                    ObjComm.StartTestCase_V_1_3(42, CoilAInUse, SectionID.SECTION_BTP_Power_Transfer_Phase, true, false, dveenc);

                    // Communication is started on COIL_B, while power is started on the coil held
                    // in CoilAInUse, COIL_A.
                    ObjComm.Pol_UserInteractions(TestAction.StartComm, CoilType.COIL_B, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.StartPower, CoilAInUse, true, true);
                    // Blocks on the tester until the status messages built by AddStatusMsgs are
                    // satisfied, using the firmware update count as its reference.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Wraps the captured messages together with the coil and subtest id; this
                    // snapshot is what ValidateTest later inspects.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DIDIDIDI, CoilAInUse));
                }
                else
                {

                    List<QiPacket> LstPackets = new List<QiPacket>();
                    QiPacket qiPacket = new QiPacket(3, 00, (byte)PacketType.RP_DSR, 00, false, false);
                    qiPacket.payload = new List<byte>() { 0x33 };
                    qiPacket.PreambleCount = 0;
                    LstPackets.Add(qiPacket);

                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, 0, LstPackets);

                    //General Settings (TD_8_4_42_General_Settings)
                    CoilType CoilAInUse = CoilType.COIL_A;


                    // Same call as in the other branch, but without the extra DPING bytes.
                    ObjComm.StartTestCase_V_1_3(42, CoilAInUse, SectionID.SECTION_BTP_Power_Transfer_Phase, true, false);

                    ObjComm.Pol_UserInteractions(TestAction.StartComm, CoilType.COIL_B, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.StartPower, CoilAInUse, true, true);
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DIDIDIDI, CoilAInUse));


                }
            }
            ObjComm.Stop_Service(testCase.TestId);

            return status;
        }

        #endregion

        #region < Validate >
        public bool ValidateTest()
        {
            bool status = false;

            // Only the first helper is validated, even if repeated runs have added more.
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result that the sub-tests accumulated in
                // TestResultObject.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return status;
        }


        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bStatus = false;
            try
            {
                // Default labels use TD_8_4_42; the check below switches them to TD_8_4_43 for the
                // PP2 and power transmitter modes.
                QITestResult testPowerTransitionPhase = new QITestResult("TD_8_4_42 : Verify Power Transfer Phase", 1);
                QITestResult testRP0 = new QITestResult("TD_8_4_42 : Verify DSR/Poll packet", 2);
                QITestResult testRP0Timing = new QITestResult("TD_8_4_42 : Verify T_Response of DSR/Poll packet", 3);
                if (QIHelper.QIAppmode == QIAppMode.guidAppQiInductionPP2 || QIHelper.QIAppmode == QIAppMode.guidAppQiPowerTransmitter)
                {
                    testPowerTransitionPhase = new QITestResult("TD_8_4_43 : Verify Power Transfer Phase", 1);
                    testRP0 = new QITestResult("TD_8_4_43 : Verify DSR/Poll packet", 2);
                    testRP0Timing = new QITestResult("TD_8_4_43 : Verify T_Response of DSR/Poll packet", 3);
                }

                // A null phase means no power transfer phase was found, and then only the phase
                // failure is recorded.
                QIPhaseControl qiPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PWRTRANSFERPHASE);
                if (qiPhase != null)
                {
                    testPowerTransitionPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(testPowerTransitionPhase);

                    QIMsg qiMsg = ObjComm.objhelper.GetExpectedQIMessage(qiPhase.qIMsgs, MsgType.MSG_ANY, MsgDecodedEnum.FW_MSG_SIG_STRENGTH);
                    // Looks for the RP_DSR message with value 51, matching the 0x33 payload queued
                    // in ExecuteTestcase.
                    QIMsg dspkt = ObjComm.objhelper.GetExpectedQIMessage(qiPhase.qIMsgs, MsgType.RP_DSR, MsgDecodedEnum.UNCATEGORIZED, 51);
                    if (qiMsg != null)
                    {
                        if (dspkt != null)
                        {

                            // The DSR start must lie strictly inside the window from one to five
                            // units after the signal strength message starts. For example, with a
                            // signal start of 100, a DSR at 103 passes, while a DSR at 101 or 105
                            // fails.
                            if (dspkt.dStartTime < qiMsg.dStartTime + 5 && dspkt.dStartTime > qiMsg.dStartTime + 1)
                                testRP0.UpdateTestResult(TestResult.PASS);
                            else
                                testRP0.UpdateTestResult(TestResult.FAIL);
                            testRP0.UpdateTestDesc("DSR packet is observed at " + StaticHelpers.FormatTime(dspkt.dStartTime, Units.UNIT_MS) + " Limits[ " + StaticHelpers.FormatTime((qiMsg.dStartTime + 1), Units.UNIT_MS) + "~" + StaticHelpers.FormatTime((qiMsg.dStartTime + 5), Units.UNIT_MS) + " ]");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testRP0, dspkt.GlobalPktIndex, dspkt.dStartTime, dspkt.dStopTime);
                        }
                        else
                        {
                            testRP0.UpdateTestResult(TestResult.FAIL);
                            testRP0.UpdateTestDesc("Tester unable to send DSR/Poll data packet .");
                        }
                    }
                    else
                    {
                        // Without a signal strength message there is no reference time, so the DSR
                        // check fails even if a DSR packet was captured.
                        testRP0.UpdateTestResult(TestResult.FAIL);
                        testRP0.UpdateTestDesc("Tester unable to send RP/0 data packet .");
                    }


                    // Spacing between consecutive DSR packets is checked against 3000 and 2000 and
                    // recorded on testRP0 before it is added, whatever its earlier result.
                    List<QIMsg> rp0pkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qiPhase.qIMsgs, MsgType.RP_DSR);
                    ObjComm.objhelper.ValidateConsecutivePacketTiming(testRP0, rp0pkts, 3000, 2000);
                    qITest.AddTest(testRP0);

                    //Validate the T_Response data for BSUT
                    QIProtocolTimeParams qIProtocolTimeParams = new QIProtocolTimeParams();
                    // Fewer than five DSR packets gives a single failed timing result; otherwise
                    // five separate timing results are added, one per packet.
                    if (rp0pkts.Count < 5)
                    {
                        testRP0Timing.UpdateTestResult(TestResult.FAIL);
                        testRP0Timing.UpdateTestDesc("Tester failed to send atleast 5 DSR/Poll data packets");
                        qITest.AddTest(testRP0Timing);
                    }
                    else
                    {

                        double T_Response = 0;
                        for (int i = 0; i < 5; i++)
                        {
                            // A new result object is created on each pass so each of the five
                            // packets appears as its own sub-test.
                            testRP0Timing = new QITestResult("TD_8_4_42 : Verify T_Response of DSR/Poll packet", 3);
                            if (QIHelper.QIAppmode == QIAppMode.guidAppQiInductionPP2 || QIHelper.QIAppmode == QIAppMode.guidAppQiPowerTransmitter)
                                testRP0Timing = new QITestResult("TD_8_4_43 : Verify T_Response of DSR/Poll packet", 3);

                            QIMsg qiresponsepkt = ObjComm.objhelper.GetQImessageResponse(qiPhase.qIMsgs, rp0pkts[i], MsgDecodedEnum.PING_PKT_RESPONSE);
                            if (qiresponsepkt != null)
                            {
                                // Response time runs from the end of the DSR packet to the start
                                // of its response. For example, a DSR stopping at 200 and a
                                // response starting at 206 gives 6, which passes if it lies within
                                // t_Response_min to t_Response_max, both ends included.
                                T_Response = qiresponsepkt.dStartTime - rp0pkts[i].dStopTime;
                                if (T_Response <= qIProtocolTimeParams.t_Response_max && T_Response >= qIProtocolTimeParams.t_Response_min)
                                    testRP0Timing.UpdateTestResult(TestResult.PASS);
                                else
                                    testRP0Timing.UpdateTestResult(TestResult.FAIL);
                                testRP0Timing.UpdateTestDesc("Measured T_response for DSR/poll packet is " + StaticHelpers.FormatTime(T_Response, Units.UNIT_MS) + " at " + StaticHelpers.FormatTime(rp0pkts[i].dStartTime, Units.UNIT_MS));

                                ModuleHelperTPR.Map_TestResult_Index_Timing(testRP0Timing, qiresponsepkt.GlobalPktIndex, qiresponsepkt.dStartTime, qiresponsepkt.dStopTime);
                            }
                            else
                            {
                                testRP0Timing.UpdateTestResult(TestResult.FAIL);
                                testRP0Timing.UpdateTestDesc("No response is generated for DSR/Poll data packet at " + StaticHelpers.FormatTime(rp0pkts[i].dStartTime, Units.UNIT_MS));

                            }
                            qITest.AddTest(testRP0Timing);
                        }
                    }
                }
                else
                {
                    testPowerTransitionPhase.UpdateTestResult(TestResult.FAIL);
                    testPowerTransitionPhase.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(testPowerTransitionPhase);
                }

            }
            catch (Exception ex)
            {
                // Any exception is only logged, so sub-tests added before it stay in qITest and
                // the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bStatus;
        }


        #endregion 

        #region< status validation >

        /// <summary>
        /// Builds the two status entries, communication start and DSR sent, whose received and
        /// not-received texts guide the user while ExecuteTestcase waits for messages.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> st = new List<StatusMessageElement>();
            StatusMessageElement g = new StatusMessageElement(MsgType.MSG_COMMUNICATION_START, false, 1);
            g.strReceivedExpData = "Tester establishes Communication with BSUT.";
            g.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            st.Add(g);

            StatusMessageElement d = new StatusMessageElement(MsgType.RP_DSR, false, 2);
            d.strReceivedExpData = "Tester sent DSR/poll data packet.";
            d.strNotreceivedExpData = "Tester yet to send DSR/poll data packet, please adjust the coil!";
            st.Add(d);

            return new StatusMessage(st, 2);
        }
        #endregion
    }
}
