/*
 * Runs one power transfer phase test case on the tester and then grades the captured packet log.
 * When the case is selected, ExecuteTestcase sends an option payload, prompts the user twice,
 * waits on the status list from AddStatusMsgs and stores the capture as one QIvalidationhelper.
 * ValidateTest hands that helper to ValidateSubTest. ValidateSubTest finds the power transfer
 * phase carrying RP/0 and uses its index to look up two earlier phases: the calibration phase,
 * where it counts ReceivedPowerPacket_2by packets, and the identification and configuration phase,
 * where it checks the Identification packet. ExecuteTestcase must therefore run before
 * ValidateTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    internal class TEST_PTX_CPX_POW_S11_OPT_023 : TCExecutionAbstract
    {

        public override bool ExecuteTestcase()
        {
            bool _status = false;

            /* ---Proceed if selected --- */
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // Start_Service runs before this check and Stop_Service after it, so the service is
            // opened and closed even for an unselected case. Such a case adds no helper, and
            // ValidateTest later reports it as an execution error.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The payload starts with the byte 0x29 and is followed by whatever bytes
                // UpdatePayload returns for that same value.
                List<byte> optData = new List<byte>()
                {
                    0x29
                };
                optData.AddRange(ObjComm.objhelper.UpdatePayload(0x29));
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                ObjComm.StartTestCase_V_1_3(53, CoilType.STD_WPC_Loading_Coil, SectionID.Power_Transfer_Phase, false, false, optData, false, -1, true);

                /* --- User instruction to reset the coil and reset the coil.--- */
                ObjComm.Pol_UserInteractions(TestAction.Test_Setup_Prompt, CoilType.TPR_MP1);

                ObjComm.WaitFor(500);

                ObjComm.Pol_UserInteractions(TestAction.Reset_Prompt, CoilType.STD_WPC_Loading_Coil);

                // Waits on the status list built by AddStatusMsgs; the capture on the next line is
                // taken once this call returns, and no outcome of the wait is checked here.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // One helper is added per selected run, which is why ValidateTest reads only index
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
            // Left false on every path, including the catch, so the verdict is carried only by the
            // sub-results added to qITest.
            bool _status = false;

            // An exception inside is written to the debug logger and swallowed; sub-results
            // already added to qITest stay, and later ones are never added.
            try
            {
                QITestResult TestCase_Test_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", 0);

                QITestResult TestCase_Test_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PROP/2o Packet", 1);

                QITestResult TestCase_Test_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet", 2);


                // Looks in the captured phases for the power transfer phase holding a
                // ReceivedPowerPacket_0; its index is the reference point for both phase lookups
                // further down.
                QIPhaseControl lastcal = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.ReceivedPowerPacket_0);
                if (lastcal != null)
                {
                    TestCase_Test_1.UpdateTestResult(TestResult.PASS);
                    QIMsg RP0 = ObjComm.objhelper.GetExpectedPacketfromPhase(lastcal, MsgType.ReceivedPowerPacket_0, 1);
                    if (RP0 != null)
                    {
                        // The format keeps at most two decimals, so a start time of 12.3456 prints
                        // as 12.35 and 12.5 stays 12.5.
                        TestCase_Test_1.UpdateTestDesc("Tester sent RP/0 packet at " + RP0.dStartTime.ToString("0.##"));
                        qITest.AddTest(TestCase_Test_1);


                        /* ---Get the packets into calibration and check if they are matching--- */
                        QIPhaseControl calibration = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, lastcal.index);

                        if (calibration != null)
                        {
                            var calPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(calibration.qIMsgs, MsgType.ReceivedPowerPacket_2by);

                            // Three packets are the minimum. With 2, the sub-result is
                            // TCEXECUTIONERROR and reads "Tester sent 2 PROP/2o packets"; with 3
                            // or more it is PASS and is tied to the first packet's index and start
                            // time.
                            if (calPackets.Count >= 3)
                            {
                                TestCase_Test_2.UpdateTestResult(TestResult.PASS);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TestCase_Test_2, calPackets.First().GlobalPktIndex, calPackets.First().dStartTime, calPackets.First().dStartTime);
                            }
                            else TestCase_Test_2.UpdateTestResult(TestResult.TCEXECUTIONERROR);
                            TestCase_Test_2.UpdateTestDesc("Tester sent " + calPackets.Count.ToString() + " PROP/2o packets");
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
                            // List.Find gives the first Identification message, or null when the
                            // phase has none; a null is passed on to VerifyIdentificationPacket
                            // unchanged.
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
                        // Replaces the PASS set when the phase was found:
                        // GetExpectedPacketfromPhase returned no RP/0 packet, so only Test_1 is
                        // recorded.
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
        /// Builds the watch list that waitforvalidMsgs uses during capture: one entry for
        /// Signal_Strength and one for ReceivedPowerPacket_2by, each with a text for received and
        /// one for not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();

            StatusMessageElement sme1 = new StatusMessageElement(MsgType.Signal_Strength, false, 1, MsgDecodedEnum.All_Fields_Decoded);

            sme1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sme1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            list.Add(sme1);


            StatusMessageElement sme2 = new StatusMessageElement(MsgType.ReceivedPowerPacket_2by, false, 2, MsgDecodedEnum.All_Fields_Decoded);
            sme2.strReceivedExpData = "Tester sent Prop/2o data packet.";
            sme2.strNotreceivedExpData = "Tester yet to send Prop/2o data packet, please adjust the coil!";
            list.Add(sme2);


            return new StatusMessage(list, 2);
        }

    }
}
