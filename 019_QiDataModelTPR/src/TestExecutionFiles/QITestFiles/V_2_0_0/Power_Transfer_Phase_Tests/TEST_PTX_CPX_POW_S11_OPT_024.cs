/*
 * Drives one power transfer phase test case on the tester and then grades the captured packet log.
 * When the case is selected, ExecuteTestcase sends an option payload, shows a setup prompt and a
 * reset prompt, waits on the status list from AddStatusMsgs and stores the capture as one
 * QIvalidationhelper. ValidateTest passes that helper to ValidateSubTest. ValidateSubTest finds
 * the power transfer phase carrying RP/0 and uses its index to look up two earlier phases: the
 * calibration phase, where it counts ReceivedPowerPacket_3 packets, and the identification and
 * configuration phase, where it checks the Identification packet. ValidateTest depends on
 * ExecuteTestcase having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    internal class TEST_PTX_CPX_POW_S11_OPT_024 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool _status = false;

            /* ---Proceed if selected --- */
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // The service is started before this check and stopped after it, so an unselected case
            // still opens and closes it but stores no helper; ValidateTest then reports an
            // execution error.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The payload is the byte 0x38 followed by the bytes UpdatePayload returns for the
                // same value.
                List<byte> optData = new List<byte>()
                {
                    0x38
                };
                optData.AddRange(ObjComm.objhelper.UpdatePayload(0x38));
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                ObjComm.StartTestCase_V_1_3(53, CoilType.STD_WPC_Loading_Coil, SectionID.Power_Transfer_Phase, false, false, optData, false, -1, true);

                /* --- User instruction to reset the coil and reset the coil.--- */
                ObjComm.Pol_UserInteractions(TestAction.Test_Setup_Prompt, CoilType.TPR_MP1);

                ObjComm.WaitFor(500);

                ObjComm.Pol_UserInteractions(TestAction.Reset_Prompt, CoilType.STD_WPC_Loading_Coil);

                // Waits on the status list from AddStatusMsgs; the capture below is read after
                // this returns, and nothing here checks how the wait ended.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Each selected run adds exactly one helper, so ValidateTest looks only at index
                // 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.General, CoilType.STD_WPC_Loading_Coil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return _status;
        }

        public override bool ValidateTest()
        {
            bool _status = false;

            /* --- Validate test only if list items is more than 0 --- */
            if (qIvalidationhelpers.Count > 0)
            {
                _status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TCEXECUTIONERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return _status;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Never set to true, not even in the catch, so callers get false and the verdict lives
            // in the sub-results on qITest.
            bool _status = false;

            // Exceptions are logged and swallowed; sub-results added before the throw remain on
            // qITest, and those after it are skipped.
            try
            {
                QITestResult TestCase_Test_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", 0);

                QITestResult TestCase_Test_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PROP/3 Packet", 1);

                QITestResult TestCase_Test_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet", 2);


                // Finds the power transfer phase that contains a ReceivedPowerPacket_0; both later
                // phase lookups take their reference index from it.
                QIPhaseControl lastcal = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.ReceivedPowerPacket_0);
                if (lastcal != null)
                {
                    TestCase_Test_1.UpdateTestResult(TestResult.PASS);
                    QIMsg RP0 = ObjComm.objhelper.GetExpectedPacketfromPhase(lastcal, MsgType.ReceivedPowerPacket_0, 1);
                    if (RP0 != null)
                    {
                        // "0.##" keeps up to two decimals: 7.005 prints as 7.01 and 7.1 as 7.1.
                        TestCase_Test_1.UpdateTestDesc("Tester sent RP/0 packet at " + RP0.dStartTime.ToString("0.##"));
                        qITest.AddTest(TestCase_Test_1);


                        /* ---Get the packets into calibration and check if they are matching--- */
                        QIPhaseControl calibration = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, lastcal.index);

                        if (calibration != null)
                        {
                            var calPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(calibration.qIMsgs, MsgType.ReceivedPowerPacket_3);

                            // At least three PROP/3 packets are required. A count of 1 gives
                            // TCEXECUTIONERROR with "Tester sent 1 PROP/3 packets", while 4 gives
                            // PASS, mapped to the first packet's index and start time.
                            if (calPackets.Count >= 3)
                            {
                                TestCase_Test_2.UpdateTestResult(TestResult.PASS);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TestCase_Test_2, calPackets.First().GlobalPktIndex, calPackets.First().dStartTime, calPackets.First().dStartTime);
                            }
                            else TestCase_Test_2.UpdateTestResult(TestResult.TCEXECUTIONERROR);
                            TestCase_Test_2.UpdateTestDesc("Tester sent " + calPackets.Count.ToString() + " PROP/3 packets");
                        }
                        else
                        {
                            TestCase_Test_2.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            TestCase_Test_2.UpdateTestResult(TestResult.TCEXECUTIONERROR);

                        }
                        qITest.AddTest(TestCase_Test_2);


                        QIPhaseControl configuration = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, lastcal.index);
                        if (configuration != null)
                        {
                            // Find returns the first Identification message, or null if none is
                            // present; that null still goes into VerifyIdentificationPacket.
                            var IDpkt = configuration.qIMsgs.Find(x => x.msgType == MsgType.Identification);

                            ObjComm.objhelper.VerifyIdentificationPacket(TestCase_Test_3, IDpkt, -1, 2, 1, 0u);

                        }
                        else
                        {
                            TestCase_Test_3.UpdateTestDesc("BSUT could not enter into Configuration Phase.");
                            TestCase_Test_3.UpdateTestResult(TestResult.TCEXECUTIONERROR);

                        }
                        qITest.AddTest(TestCase_Test_3);
                    }
                    else
                    {
                        // The phase was found but held no RP/0 packet for
                        // GetExpectedPacketfromPhase, so the earlier PASS is replaced and only
                        // Test_1 is recorded.
                        TestCase_Test_1.UpdateTestResult(TestResult.FAIL);
                        TestCase_Test_1.UpdateTestDesc("Tester failed to send RP/0 Packet ." );
                        qITest.AddTest(TestCase_Test_1);
                    }
                }
                else
                {
                    TestCase_Test_1.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    TestCase_Test_1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(TestCase_Test_1);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.enable, testCase.TestId + " --> ValidateTest()" + ex?.ToString()); }
            return _status;
        }

        /// <summary>
        /// Supplies waitforvalidMsgs with two watched entries, Signal_Strength and
        /// ReceivedPowerPacket_3, each with a text for when it has and has not yet been received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();

            StatusMessageElement sme1 = new StatusMessageElement(MsgType.Signal_Strength, false, 1, MsgDecodedEnum.All_Fields_Decoded);

            sme1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sme1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            list.Add(sme1);


            StatusMessageElement sme2 = new StatusMessageElement(MsgType.ReceivedPowerPacket_3, false, 2, MsgDecodedEnum.All_Fields_Decoded);
            sme2.strReceivedExpData = "Tester sent Prop/3 data packet.";
            sme2.strNotreceivedExpData = "Tester yet to send Prop/3 data packet, please adjust the coil!";
            list.Add(sme2);


            return new StatusMessage(list, 2);
        }

    }
}
