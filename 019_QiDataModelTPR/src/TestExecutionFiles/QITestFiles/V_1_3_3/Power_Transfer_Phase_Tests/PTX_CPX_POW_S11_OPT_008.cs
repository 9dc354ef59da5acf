/*
 * Runs one power-transfer test in which the tester is started with a proprietary packet whose
 * header byte is 0x48, then grades the captured traffic. ExecuteTestcase starts the service, sets
 * up the test case, performs two operator actions and waits on the packets listed by
 * AddStatusMsgs. It then stores the captured messages as a QIvalidationhelper in
 * qIvalidationhelpers. ValidateTest later takes the first stored helper and passes it to
 * ValidateSubTest. That method grades, in order, the RP packet of the negotiation phase, the count
 * of 0x48 packets in the power transfer phase before it, and the configuration phase's
 * Identification packet. Without a prior ExecuteTestcase, ValidateTest only reaches its NOT_RUN
 * branch.
 */
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /*****************************************************************************************
     * Follwing requirements for the test case.
    '1.	Let the Tester advertise with default packets.
    '2.	Configure Tester to send FWM/x as e=8.
    '3.	In Power transfer phase, make tester to send 3 Proprietary 72 packets.
    '4.	Tester Initiates Power transfer phase as 1
    '5.	Tester terminates communication as power level at 5W
    '6.	Verify the message format and content
    ' Verification of PROP/4
    '•	(0) Verify the last three packets PROP/4 are sent prior to an RP/0 packet
    '• Verify the following packets for Calibration phase
    '• Verify 3 or more Prop/4 packets sent by the PTx
     ****************************************************************************************/
    class PTX_CPX_POW_S11_OPT_008 : TCExecutionAbstract
    {
        #region Test execution
        /// <summary>
        /// The local result is returned as it was set, so a run's outcome is passed on only through
        /// qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // Start_Service and Stop_Service enclose the selection check, so they run even when
            // the test is not selected and nothing is captured.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The header byte 0x48 is followed by the payload UpdatePayload builds for that
                // header. MsgType.Proprietary_0x48 in ValidateSubTest and AddStatusMsgs matches
                // this byte, so the three must change together.
                List<byte> prop_data = new List<byte>();
                prop_data.Add(0x48);
                prop_data.AddRange(ObjComm.objhelper.UpdatePayload(0x48));


                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The test case is set up after the previous one is cleared; it carries prop_data,
                // targets the Power_Transfer_Phase section with the nonoptimal coil, and uses
                // QISpecVersion.V_1_3.
                ObjComm.StartTestCase_V_1_3(53, AppFrameWork.CoilType.nonoptimal, AppFrameWork.SectionID.Power_Transfer_Phase, false, false, prop_data, false, -1, true, 0, true, false, -1, AppFrameWork.QISpecVersion.V_1_3);
                // The optimal coil with no disturbance comes first; after a wait of 500, a
                // power-level change follows with the nonoptimal coil.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Nodisturb, AppFrameWork.CoilType.optimal, true, true, false);
                ObjComm.WaitFor(500, null, false, 0, null);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.SetPowerLevel, AppFrameWork.CoilType.nonoptimal, true, true, false);
                // The wait gets 10, 180, the current FW message update count and the status list.
                // Its outcome is not checked, so messages are captured below whatever it reports.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest grades only index 0 of qIvalidationhelpers, so a helper added by a
                // repeated run would be ignored.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NON_Compliance, AppFrameWork.CoilType.nonoptimal));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }
        #endregion

        #region Validation of Test case
        /// <summary>
        /// Returns what ValidateSubTest returns. With no stored helper, for example after an
        /// unselected run, the test becomes NOT_RUN with a prompt to check the setup.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Writes the result object's current TestResult back through UpdateTestResult once
                // the subtests are attached.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.NOT_RUN);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }
        /// <summary>
        /// The subtests carry indexes 0, 1 and 2 and are added to qITest only after their outcome
        /// is set. When the negotiation phase or its RP packet is missing, only subtest 0 is added.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {

                QiDataResultsModel.QITestResult Test_verify_RPPacket = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", 0);
                QiDataResultsModel.QITestResult Test_verify_PROP4_packets = new QiDataResultsModel.QITestResult($"{ testCase.TestDetailsfromSpecVersion._testID} : Verify PROP/4 Packet", 1);
                QiDataResultsModel.QITestResult Test_Verify_MinorVersion = new QiDataResultsModel.QITestResult($"{ testCase.TestDetailsfromSpecVersion._testID} : Verify Minor version of ID Packet", 2);

                //1 : Verify RP/0 packet
                AppFrameWork.QIPhaseControl NegotiationPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Negoiation, 0, 0, AppFrameWork.MsgType.RPPackets);
                // Without a negotiation phase holding RP packets, the RP subtest fails and the
                // PROP/4 and minor-version checks are skipped.
                if (NegotiationPhase != null)
                {
                    // This PASS stands only if the RP packet lookup below succeeds; otherwise it
                    // is overwritten with FAIL.
                    Test_verify_RPPacket.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    AppFrameWork.QIMsg RPPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(NegotiationPhase, AppFrameWork.MsgType.RPPackets, 1);
                    if (RPPacket != null)
                    {
                        // The "0.##" format keeps up to two decimals: 7.004 prints as 7 and 7.016
                        // as 7.02.
                        Test_verify_RPPacket.UpdateTestDesc("Tester sent RP/0 packet at " + RPPacket.dStartTime.ToString("0.##"));
                        qITest.AddTest(Test_verify_RPPacket, true);

                        //2 : Verify Prop 4 Packets
                        AppFrameWork.QIPhaseControl PtPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Power_tranfser, NegotiationPhase.index);
                        if (PtPhase != null)
                        {
                            List<AppFrameWork.QIMsg> lstqIMsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PtPhase.qIMsgs, AppFrameWork.MsgType.Proprietary_0x48);
                            // At least three packets pass; fewer, including none, give NOT_RUN
                            // rather than FAIL. For example, one packet gives NOT_RUN with "Tester
                            // sent 1 PROP/4 packets".
                            if (lstqIMsgs.Count >= 3)
                            {
                                Test_verify_PROP4_packets.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                // The count check guarantees First() has an element. Its global
                                // index is mapped, and its start time serves as both the start and
                                // the end.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Test_verify_PROP4_packets, lstqIMsgs.First().GlobalPktIndex, lstqIMsgs.First().dStartTime, lstqIMsgs.First().dStartTime);
                            }
                            else
                                Test_verify_PROP4_packets.UpdateTestResult(AppFrameWork.TestResult.NOT_RUN);

                            // Both branches report the packet count in the description.
                            Test_verify_PROP4_packets.UpdateTestDesc("Tester sent " + lstqIMsgs.Count.ToString() + " PROP/4 packets");
                        }
                        else
                        {
                            Test_verify_PROP4_packets.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            Test_verify_PROP4_packets.UpdateTestResult(AppFrameWork.TestResult.NOT_RUN);
                        }
                        // Subtest 1 is added whether or not the phase was found.
                        qITest.AddTest(Test_verify_PROP4_packets, true);


                        //3 : Verify minor version number
                        AppFrameWork.QIPhaseControl Configuration = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Identification_And_Configuration_Phase, NegotiationPhase.index);
                        // Find gives the first Identification message of the configuration phase,
                        // or null when there is none, and that value is passed on unchanged.
                        if (Configuration != null)
                            ObjComm.objhelper.VerifyIdentificationPacket(Test_Verify_MinorVersion, Configuration.qIMsgs.Find(x => x.msgType == AppFrameWork.MsgType.Identification));
                        else
                        {
                            Test_Verify_MinorVersion.UpdateTestDesc("BSUT could not enter into Configuration Phase.");
                            Test_Verify_MinorVersion.UpdateTestResult(AppFrameWork.TestResult.NOT_RUN);
                        }
                        qITest.AddTest(Test_Verify_MinorVersion, true);


                    }
                    else
                    {
                        // The earlier PASS is replaced by FAIL because the negotiation phase holds
                        // no RP packet at the position asked for.
                        Test_verify_RPPacket.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                        Test_verify_RPPacket.UpdateTestDesc("Tester failed to send RP/0 Packet .");
                        qITest.AddTest(Test_verify_RPPacket, true);
                    }
                }
                else
                {
                    Test_verify_RPPacket.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    Test_verify_RPPacket.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                    qITest.AddTest(Test_verify_RPPacket, true);


                }
            }
            catch (Exception e)
            {
                // The exception is logged with the test id and swallowed. Subtests added before it
                // remain, and the rest are never added.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Runtime, $"{testCase.TestId} --> ValidateTest()" + e?.ToString());
            }
            return result;
        }

        /// <summary>
        /// Supplies waitforvalidMsgs with two tracked packet types, the DataPktsProRxSrc_1_0
        /// connection packets and the Proprietary_0x48 packets. Each has text for the received and
        /// not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            #region Status
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();
            //Tester establishes Communication with BSUT.
            StatusMessageElement ConnectionOFMsgs = new StatusMessageElement(AppFrameWork.MsgType.DataPktsProRxSrc_1_0, false, 1, AppFrameWork.MsgDecodedEnum.All);
            ConnectionOFMsgs.strReceivedExpData = $"Tester establishes Communication with BSUT.";
            ConnectionOFMsgs.strNotreceivedExpData = $"Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMsgs.Add(ConnectionOFMsgs);

            //1.Tester initiates with PTx as specified in the test "Test setup" section
            StatusMessageElement TesterDataMsgs = new StatusMessageElement(AppFrameWork.MsgType.Proprietary_0x48, false, 2, AppFrameWork.MsgDecodedEnum.All);
            TesterDataMsgs.strReceivedExpData = $"Tester sent Prop/4 data packet.";
            TesterDataMsgs.strNotreceivedExpData = $"Tester yet to send Prop/4 data packet, please adjust the coil!";
            lstStatusMsgs.Add(TesterDataMsgs);

            return new StatusMessage(lstStatusMsgs, 2);
            #endregion
        }

        #endregion
    }
}
