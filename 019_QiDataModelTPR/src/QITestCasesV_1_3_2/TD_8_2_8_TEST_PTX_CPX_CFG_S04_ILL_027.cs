/*
 * Runs one Section 8 PTx test in which the tester sends an Identification packet carrying a random
 * PRMC value, then times how the system under test terminates after that packet. ExecuteTestcase
 * builds the payload, keeps the chosen PRMC in mancode, drives setup and operator prompts, waits
 * for the packet listed by AddStatusMsgs and appends the captured messages to qIvalidationhelpers.
 * ValidateTest reads the first capture and the stored mancode, so it must run after
 * ExecuteTestcase on the same instance. The detailed overload records two subtests: the packet
 * with its PRMC, and the T_terminate time from that packet to the next coil-voltage or phase
 * event.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_027 : iTestCase
    {
        //Initialize Test case properties.
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// PRMC chosen in ExecuteTestcase and kept so the two-argument ValidateTest can check the
        /// same value. It stays 0 unless ExecuteTestcase ran with the test selected, and 0 makes
        /// subtest 1 Invalid.
        /// </summary>
        uint mancode = 0;

        /// <summary>
        /// Initialize the test case to interact with QIController.
        /// </summary>
        public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_027()
        {
            // The communication object comes from GetTesterCommCfgObject. The validation list
            // starts empty and only ExecuteTestcase adds to it.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the test case steps.
        /// Preparation and Post-processing for Illegal command packet validations.
        /// </summary>
        public bool ExecuteTestcase()
        {
            // Initialize the return value to false.
            bool _bretValue = false;
            // Start_Service and Stop_Service bracket the run with the test id, and Stop_Service is
            // reached whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId.ToString());

            // When the test is not selected nothing is captured, so qIvalidationhelpers stays
            // empty and ValidateTest reports the test Invalid.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Payload layout is the Identification type byte, 0x13, the PRMC high byte, the
                // PRMC low byte, then the bytes from getrandomData(4).
                List<byte> _payload = new List<byte> { (byte)MsgType.Identification, 0x13 };
                mancode = ModuleHelperTPR.GetRandomPRMC();
                // Only the low 16 bits of mancode are sent, big-endian: for 0x1A2B this appends
                // 0x1A and then 0x2B.
                _payload.Add((byte)((mancode >> 8) & 0xFF));
                _payload.Add((byte)(mancode & 0xFF));
                _payload.AddRange(ObjComm.objhelper.getrandomData(4));
                // Setup is started with the built payload before the operator is asked to insert
                // and present the PTx coil.
                ObjComm.StartTestCase_V_1_3((int)SectionID.Sec_8, CoilType.PTx, SectionID.Sec_8, false, true, _payload, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.Insert, CoilType.PTx);
                ObjComm.Pol_UserInteractions(TestAction.Present, CoilType.PTx);
                // Waits for the Identification packet described by AddStatusMsgs, then wraps the
                // captured messages and appends them. Repeated runs on one instance add more
                // entries, but ValidateTest reads only the first.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FirstPassSuccessfulCommunications, CoilType.PTx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return _bretValue;
        }

        /// <summary>
        /// Validate the test case.
        /// </summary>
        public bool ValidateTest()
        {
            bool _bretValue = false;

            // Index 0 is the capture from the first ExecuteTestcase run. An empty list means
            // nothing was captured, and the whole test becomes Invalid with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                _bretValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult through UpdateTestResult once the
                // subtests have been added to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return _bretValue;
        }

        /// <summary>
        /// Adds subtests to qITest from one captured message set: subtest 1 for the Identification
        /// packet and its PRMC, subtest 2 for T_terminate. When no matching phase exists, one
        /// termination check from ValidateIllegalPacketsTermination is recorded instead.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _bretValue = false;
            try
            {
                QITestResult _subtestResults_SubTest1 = new QITestResult("TD_8_2_8 : Verify illegal ID packet", 1);
                QITestResult _subtestResults_SubTest2 = new QITestResult("TD_8_2_8 : Measure T_terminate", 2);
                double _iExTermin_Duration = 0;
                // Looks up the Test_Sequence phase expected to hold the packet; a null result
                // sends validation to the fallback at the end.
                var _objPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Test_Sequence, 0, 2, MsgType.POLLING);
                if (_objPhase != null)
                {
                    // The Identification packet found here gives the start time that every later
                    // message search compares against.
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(_objPhase, MsgType.Identification, 2);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_subtestResults_SubTest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // VerifyIdentificationPacket runs its checks on subtest 1 first; the PRMC
                        // rule below then calls UpdateTestResult on the same subtest.
                        ObjComm.objhelper.VerifyIdentificationPacket(_subtestResults_SubTest1, Illegal_pkt);
                        _subtestResults_SubTest1.UpdateTestDesc("Tester sent ID data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                        // Subtest 1 is Invalid when the PRMC is 0x0000, 0x0024, 0xCACA or 0xFFFF,
                        // and PASS for any other value: 0x1A2B passes, 0x0024 does not.
                        if (!(mancode != 0x0000 && mancode != 0x0024 && mancode != 0x0000CACA) || mancode == 0xFFFF)
                            _subtestResults_SubTest1.UpdateTestResult(TestResult.Invalid);
                        else
                            _subtestResults_SubTest1.UpdateTestResult(TestResult.PASS);
                        // ToString("X") drops leading zeros, so a PRMC of 0x0024 is shown as 0x24.
                        _subtestResults_SubTest1.UpdateTestDesc("Tester set PRMC field is 0x"+mancode.ToString("X").ToUpper());
                        qITest.AddTest(_subtestResults_SubTest1);

                        // T_terminate comes first from the first PTU_COIL_VOLTAGE_ON firmware
                        // message, in list order, that starts after the illegal packet. List.Find
                        // returns null when none matches.
                        var _coilvtgMsg = qIvalidationhelper.FWassersionMsgs.Find(x => ((int)x.msgType == (int)MsgType.PTU_COIL_VOLTAGE_ON && (x.dStartTime > Illegal_pkt.dStartTime)));
                        if (_coilvtgMsg != null) ObjComm.objhelper.GetT_terminatefromCoilVtg(_subtestResults_SubTest2, _coilvtgMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                        else
                        {
                            // Without such a coil-voltage message, the first later Phase_Info
                            // message is used; with neither, subtest 2 is set to FAIL.
                            var _qiIlegal = qIvalidationhelper.qIMsgs.Find(x => ((int)x.msgType == (int)MsgType.Phase_Info && (x.dStartTime > Illegal_pkt.dStartTime)));
                            if (_qiIlegal != null) ObjComm.objhelper.GetT_terminate(_subtestResults_SubTest2, _qiIlegal, Illegal_pkt, ObjComm.m_MeasurementObj);
                            else
                            {
                                _subtestResults_SubTest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                _subtestResults_SubTest2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        // Subtest 2 is added only on this branch, so a missing packet leaves
                        // qITest with subtest 1 alone.
                        qITest.AddTest(_subtestResults_SubTest2);
                    }
                else
                    {
                        // The phase exists but holds no Identification packet, so subtest 1
                        // becomes Invalid and no T_terminate is recorded.
                        _subtestResults_SubTest1.UpdateTestResult(TestResult.Invalid);
                        _subtestResults_SubTest1.UpdateTestDesc("Tester unable to send Identification data packet");
                        qITest.AddTest(_subtestResults_SubTest1);
                    }

                }
                else
                {
                    // No matching phase: ValidateIllegalPacketsTermination fills subtest 1 from
                    // the whole capture using the Identification message length, and subtest 2 is
                    // not added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(_subtestResults_SubTest1, qIvalidationhelper,
                    EnumHelper.GetMsgLengthfromEnum(MsgType.Identification)); ;
                    qITest.AddTest(_subtestResults_SubTest1);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged with the test id, so subtests added before it stay
                // on qITest and the method still returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return _bretValue;
        }
        /// <summary>
        /// Status Messages for Instrument Control.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Builds the single-entry expectation that waitforvalidMsgs uses. The two strings are
            // what the operator sees once the Identification packet has or has not arrived.
            List<StatusMessageElement> tcStatusList = new List<StatusMessageElement>();
            StatusMessageElement sme1 = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.Any);
            sme1.strReceivedExpData = "Tester sent Identification data packet.";
            sme1.strNotreceivedExpData = "Tester yet to send Identification data packet, please adjust the coil!";
            tcStatusList.Add(sme1);
            return new StatusMessage(tcStatusList, (int)MessgControl.ExactSequenceNonSequential);
        }

    }
}
