/*
 * Executes one power transfer phase test case on the tester and then grades the captured packet
 * log. When the case is selected, ExecuteTestcase sends an option payload, prompts the user twice,
 * waits on the status list from AddStatusMsgs and keeps the capture as one QIvalidationhelper.
 * ValidateTest feeds that helper to ValidateSubTest. ValidateSubTest finds the power transfer
 * phase carrying RP/0 and uses its index to look up two earlier phases: the calibration phase,
 * where it counts ReceivedPowerPacket_4 packets, and the identification and configuration phase,
 * where it checks the Identification packet. ExecuteTestcase has to run before ValidateTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    internal class TEST_PTX_CPX_POW_S11_OPT_025 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool _status = false;

            /* ---Proceed if selected --- */
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // Start_Service precedes this check and Stop_Service follows it, so they run whether
            // or not the case is selected. An unselected case leaves the helper list empty, which
            // ValidateTest reports as an execution error.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The payload begins with the byte 0x48, and the bytes UpdatePayload returns for
                // 0x48 are appended after it.
                List<byte> optData = new List<byte>()
                {
                    0x48
                };
                optData.AddRange(ObjComm.objhelper.UpdatePayload(0x48));
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                ObjComm.StartTestCase_V_1_3(53, CoilType.STD_WPC_Loading_Coil, SectionID.Power_Transfer_Phase, false, false, optData, false, -1, true);

                /* --- User instruction to reset the coil and reset the coil.--- */
                ObjComm.Pol_UserInteractions(TestAction.Test_Setup_Prompt, CoilType.TPR_MP1);

                ObjComm.WaitFor(500);

                ObjComm.Pol_UserInteractions(TestAction.Reset_Prompt, CoilType.STD_WPC_Loading_Coil);

                // Waits on the status list from AddStatusMsgs; the next line reads the capture
                // once this returns, with no check of the wait's outcome.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Only one helper is added per selected run, matching ValidateTest's use of index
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
            // Stays false on every path, including after an exception, so the result is conveyed
            // only through the sub-results added to qITest.
            bool _status = false;

            // A thrown exception is logged and swallowed; whatever sub-results were already added
            // remain, and the rest are not added.
            try
            {
                QITestResult TestCase_Test_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", 0);

                QITestResult TestCase_Test_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PROP/4 Packet", 1);

                QITestResult TestCase_Test_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet", 2);


                // Searches the captured phases for the power transfer phase containing a
                // ReceivedPowerPacket_0; its index anchors both phase lookups below.
                QIPhaseControl lastcal = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.ReceivedPowerPacket_0);
                if (lastcal != null)
                {
                    TestCase_Test_1.UpdateTestResult(TestResult.PASS);
                    QIMsg RP0 = ObjComm.objhelper.GetExpectedPacketfromPhase(lastcal, MsgType.ReceivedPowerPacket_0, 1);
                    if (RP0 != null)
                    {
                        // Times are shown with at most two decimals, e.g. 3.456 becomes 3.46 and
                        // 3.4 stays 3.4.
                        TestCase_Test_1.UpdateTestDesc("Tester sent RP/0 packet at " + RP0.dStartTime.ToString("0.##"));
                        qITest.AddTest(TestCase_Test_1);


                        /* ---Get the packets into calibration and check if they are matching--- */
                        QIPhaseControl calibration = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, lastcal.index);

                        if (calibration != null)
                        {
                            var calPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(calibration.qIMsgs, MsgType.ReceivedPowerPacket_4);

                            // Three or more PROP/4 packets give PASS, tied to the first packet's
                            // index and start time. Fewer give TCEXECUTIONERROR, e.g. 0 packets
                            // reads "Tester sent 0 PROP/4 packets".
                            if (calPackets.Count >= 3)
                            {
                                TestCase_Test_2.UpdateTestResult(TestResult.PASS);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TestCase_Test_2, calPackets.First().GlobalPktIndex, calPackets.First().dStartTime, calPackets.First().dStartTime);
                            }
                            else TestCase_Test_2.UpdateTestResult(TestResult.TCEXECUTIONERROR);
                            TestCase_Test_2.UpdateTestDesc("Tester sent " + calPackets.Count.ToString() + " PROP/4 packets");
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
                            // Find yields the first Identification message, or null when there is
                            // none, and the result is passed to VerifyIdentificationPacket as is.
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
                        // No RP/0 packet came back from the found phase, so the earlier PASS
                        // becomes FAIL and only Test_1 reaches qITest.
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
        /// Builds the two entries waitforvalidMsgs watches, Signal_Strength and
        /// ReceivedPowerPacket_4, each with a text for received and one for not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();

            StatusMessageElement sme1 = new StatusMessageElement(MsgType.Signal_Strength, false, 1, MsgDecodedEnum.All_Fields_Decoded);

            sme1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sme1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            list.Add(sme1);


            StatusMessageElement sme2 = new StatusMessageElement(MsgType.ReceivedPowerPacket_4, false, 2, MsgDecodedEnum.All_Fields_Decoded);
            sme2.strReceivedExpData = "Tester sent Prop/4 data packet.";
            sme2.strNotreceivedExpData = "Tester yet to send Prop/4 data packet, please adjust the coil!";
            list.Add(sme2);


            return new StatusMessage(list, 2);
        }

    }
}
