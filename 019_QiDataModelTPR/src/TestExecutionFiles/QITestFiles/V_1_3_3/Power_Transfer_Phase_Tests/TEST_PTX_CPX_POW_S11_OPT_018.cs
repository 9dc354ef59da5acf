/*
 * Runs one compliance test in which the tester keeps sending a randomly chosen reserved packet
 * type, then checks the capture for it. ExecuteTestcase fills the randomReservedPacket field and
 * loops one packet of that type on the tester. It then walks the operator through detect and
 * remove on the auxiliary coil, waits for the messages listed by AddStatusMsgs and stores the
 * capture in qIvalidationhelpers. ValidateTest hands the first stored capture to ValidateSubTest,
 * which grades the first Control Error, the reserved-packet count and the first reserved packet's
 * timing. AddStatusMsgs reads the field, so ExecuteTestcase must fill it first.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using JSONMapperEngine;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_OPT_018 : TCExecutionAbstract
    {
        /// <summary>
        /// Only the first entry is ever used, both for the looped packet and for the status labels,
        /// so an empty list would make First() throw in either place.
        /// </summary>
        List<MsgType> randomReservedPacket = new List<MsgType>();
        public override Boolean ExecuteTestcase()
        {
            Boolean retval = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // This must be set before AddStatusMsgs is called at the wait step below, because
                // that method reads this list.
                randomReservedPacket = ObjComm.objhelper.getRandomReservedPacket();
                List<QiPacket> Packets = new List<QiPacket>();
                // The packet's type and its payload both come from the first random reserved type;
                // the payload bytes are produced by the helper's UpdatePayload for that type.
                QiPacket randomResPkt = new QiPacket(5, 0, (Byte)randomReservedPacket.First(), 0, false, false);
                randomResPkt.payload.AddRange(ObjComm.objhelper.UpdatePayload((Byte)randomReservedPacket.First()));
                randomResPkt.PreambleCount = 0;
                randomResPkt.enableRandomPayload = true;
                randomResPkt.enableRandomReservedPayload = true;
                Packets.Add(randomResPkt);
                // The previous test case is cleared before this test's one-packet list is handed
                // to the looping timer.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.NONE, Packets);
                ObjComm.StartTestCase_V_1_3((int)ComplianceSubtestEnum.SUBTEST_1a, CoilType.COIL_AUX, SectionID.SECTION_11);
                ObjComm.Pol_UserInteractions(TestAction.DETECT, CoilType.COIL_AUX);
                ObjComm.Pol_UserInteractions(TestAction.REMOVE, CoilType.COIL_AUX);
                // The wait uses the expectations built by AddStatusMsgs, which is why
                // randomReservedPacket has to be filled earlier in this method.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is mapped through ModifyMessagestoMapTestResult and stored as the
                // only helper; ValidateTest reads it back with First().
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.ModifyMessagestoMapTestResult(ObjComm.Getupdatedmsgs()), ComplianceSubtestEnum.SUBTEST_0, CoilType.COIL_AUX));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retval;
        }

        /// <summary>
        /// With no stored capture, for example when the test was not selected and nothing was
        /// added, the whole test is marked incorrect with a re-run hint.
        /// </summary>
        public override Boolean ValidateTest()
        {
            Boolean retval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers.First());
                // After ValidateSubTest has added its sub-results, the result object's current
                // TestResult is passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.COMPLETE_INCORRECT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return retval;
        }

        public override Boolean ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean retval = false;
            QITestResult _qIMaxPowerPhaseReservedTest = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Reserved Packet", 1);
            QITestResult _qIMaxPowerPhaseControlErrorTest = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Control Error Packet", 2);
            QITestResult _qIMaxPowerPhaseTimingTest = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure timing of Reserved packet ", 3);

            // An exception is written to the debug logger with the test id and goes no further;
            // sub-results already added to qITest stay, and later ones are not reported.
            try
            {
                // A null phase means no max-power phase was found; then only the Control Error
                // sub-result is reported, as incorrect.
                QIPhaseControl _qIMaxPowerPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper);
                if (_qIMaxPowerPhase != null)
                {
                    // This matches every message whose type name contains "Reserved", so any
                    // reserved type counts, not only the one the tester was set to send.
                    var qiMsgs = _qIMaxPowerPhase.qIMsgs.FindAll(x => x.msgType.ToString().Contains("Reserved"));
                    // The first Control Error of the phase anchors the timing window checked
                    // below.
                    QIMsg _qIMaxPowerPhaseControlError = ObjComm.objhelper.GetExpectedPacketfromPhase(_qIMaxPowerPhase, MsgType.Control_Error, 1);

                    if (_qIMaxPowerPhaseControlError != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_qIMaxPowerPhaseControlErrorTest, _qIMaxPowerPhaseControlError.GlobalPktIndex, _qIMaxPowerPhaseControlError.dStartTime, _qIMaxPowerPhaseControlError.dStartTime);
                        _qIMaxPowerPhaseControlErrorTest.UpdateTestResult(TestResult.COMPLETE_CORRECT);
                        // Five or more reserved packets pass, and fewer, including none, mark this
                        // sub-result not tested; the description records the actual count in both
                        // cases.
                        if (qiMsgs.Count >= 5)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_qIMaxPowerPhaseReservedTest, qiMsgs.First().GlobalPktIndex, qiMsgs.First().dStartTime, qiMsgs.First().dStartTime);
                            _qIMaxPowerPhaseReservedTest.UpdateTestResult(TestResult.COMPLETE_CORRECT);
                        }
                        else
                            _qIMaxPowerPhaseReservedTest.UpdateTestResult(TestResult.COMPLETE_NOT_TESTED);

                        _qIMaxPowerPhaseReservedTest.UpdateTestDesc($"Tester sent {qiMsgs.Count} Reserved packets");

                        if (qiMsgs.Count > 0)
                        {
                            // Both bounds are exclusive: with the Control Error at 10.0, a first
                            // reserved packet at 15.0 passes, while one at 12.0 or 18.0 fails.
                            if (qiMsgs.First().dStartTime < _qIMaxPowerPhaseControlError.dStartTime + 8 && qiMsgs.First().dStartTime > _qIMaxPowerPhaseControlError.dStartTime + 2)
                                _qIMaxPowerPhaseTimingTest.UpdateTestResult(TestResult.COMPLETE_CORRECT);
                            else
                                _qIMaxPowerPhaseTimingTest.UpdateTestResult(TestResult.COMPLETE_INCORRECT);

                            _qIMaxPowerPhaseTimingTest.UpdateTestDesc("Tester sent Reserved packet at " + StaticHelpers.FormatTime(qiMsgs.First().dStartTime, Units.mSec) + " Limits[ " + StaticHelpers.FormatTime(_qIMaxPowerPhaseControlError.dStartTime + 2, Units.mSec) + "~" + StaticHelpers.FormatTime(_qIMaxPowerPhaseControlError.dStartTime + 8, Units.mSec) + " ]");
                            // After the single-packet window check, the whole reserved list is
                            // also handed to the consecutive-timing helper with 5000 and 3000.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(_qIMaxPowerPhaseTimingTest, qiMsgs, 5000, 3000);
                        }
                        else
                        {
                            _qIMaxPowerPhaseTimingTest.UpdateTestResult(TestResult.COMPLETE_INCORRECT);
                            _qIMaxPowerPhaseTimingTest.UpdateTestDesc("Tester failed to send Reserved Packet .");
                        }

                        qITest.AddTest(_qIMaxPowerPhaseReservedTest);
                        qITest.AddTest(_qIMaxPowerPhaseControlErrorTest);
                        qITest.AddTest(_qIMaxPowerPhaseTimingTest);
                    }
                    else
                    {
                        _qIMaxPowerPhaseControlErrorTest.UpdateTestResult(TestResult.COMPLETE_INCORRECT);
                        _qIMaxPowerPhaseControlErrorTest.UpdateTestDesc("Tester failed to send Control error Packet .");
                        qITest.AddTest(_qIMaxPowerPhaseControlErrorTest);
                    }
                }
                else
                {
                    _qIMaxPowerPhaseControlErrorTest.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Random Reserved Packets packets.");
                    _qIMaxPowerPhaseControlErrorTest.UpdateTestResult(TestResult.COMPLETE_INCORRECT);
                    qITest.AddTest(_qIMaxPowerPhaseControlErrorTest);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + " --> ValidateTest()" + ex); }
            return retval;
        }

        /// <summary>
        /// The wait list has two entries in order: the Control Error that shows communication, then
        /// the first random reserved type. Each entry carries the text to show once it has arrived
        /// and while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();
            StatusMessageElement element = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.SignalStrength);
            element.strReceivedExpData = $"Tester establishes Communication with BSUT.";
            element.strNotreceivedExpData = $"Tester yet to establish Communication with BSUT, please adjust the coil!";
            list.Add(element);

            StatusMessageElement _tester_RandomPacket = new StatusMessageElement(randomReservedPacket.First(), false, 2, MsgDecodedEnum.SignalStrength);
            _tester_RandomPacket.strReceivedExpData = $"Tester sent {randomReservedPacket.First()} data packet.";
            _tester_RandomPacket.strNotreceivedExpData = $"Tester yet to send {randomReservedPacket.First()} data packet, please adjust the coil!";
            list.Add(_tester_RandomPacket);

            StatusMessage _statusDisp = new StatusMessage(list, list.Count);
            return _statusDisp;
        }
    }
}
