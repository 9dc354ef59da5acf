/*
 * Runs one power-transfer test in which the tester is started with a proprietary packet whose
 * header byte is 0x38, then grades the captured traffic. ExecuteTestcase starts the service, sets
 * up the test case, performs two operator actions and waits on the packets listed by
 * AddStatusMsgs. It then stores the captured messages as a QIvalidationhelper in
 * qIvalidationhelpers. ValidateTest later takes the first stored helper and passes it to
 * ValidateSubTest. That method grades three subtests in order: the RP packet of the negotiation
 * phase, the count of 0x38 packets in the power transfer phase before it, and the Identification
 * packet of the configuration phase before it. ExecuteTestcase must run first, or ValidateTest
 * only reaches its NOT_RUN branch.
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
    '3.	In Power transfer phase, make tester to send 3 Proprietary 56 packets.
    '4.	Tester Initiates Power transfer phase as 1
    '5.	Tester terminates communication as power level at 5W
    '6.	Verify the message format and content
    ' Verification of PROP/3
    '•	(0) Verify the last three packets PROP/3 are sent prior to an RP/0 packet
    '• Verify the following packets for Calibration phase
    '• Verify 3 or more Prop/3 packets sent by the PTx
     ****************************************************************************************/

    class PTX_CPX_POW_S11_OPT_007 : TCExecutionAbstract
    {

        #region Test execution
        /// <summary>
        /// The local result is returned without being changed, so the outcome of a run reaches the
        /// rest of the class only through qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected test still opens and closes it but captures nothing.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The packet is the header byte 0x38 followed by the payload UpdatePayload builds
                // for that same header. MsgType.Proprietary_0x38 in ValidateSubTest and
                // AddStatusMsgs refers to the same header, so changing it means changing all three
                // places.
                List<byte> prop_data = new List<byte>();
                prop_data.Add(0x38);
                prop_data.AddRange(ObjComm.objhelper.UpdatePayload(0x38));


                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The new test case is set up only after the previous one is cleared; it carries
                // prop_data, targets the Power_Transfer_Phase section with the nonoptimal coil,
                // and uses QISpecVersion.V_1_3.
                ObjComm.StartTestCase_V_1_3(53, AppFrameWork.CoilType.nonoptimal, AppFrameWork.SectionID.Power_Transfer_Phase, false, false, prop_data, false, -1, true, 0, true, false, -1, AppFrameWork.QISpecVersion.V_1_3);
                // The first operator step uses the optimal coil with no disturbance; after a wait
                // of 500, a power-level change follows with the nonoptimal coil, the coil type
                // also given to the helper below.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Nodisturb, AppFrameWork.CoilType.optimal, true, true, false);
                ObjComm.WaitFor(500, null, false, 0, null);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.SetPowerLevel, AppFrameWork.CoilType.nonoptimal, true, true, false);
                // Gives the framework's wait the values 10 and 180, the current FW message update
                // count and the status list from AddStatusMsgs. Nothing it returns is checked, so
                // the capture below happens whatever the wait reports.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Captured messages are wrapped as a NON_Compliance, nonoptimal-coil helper.
                // ValidateTest reads only index 0, so a helper added by a second run would not be
                // graded.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NON_Compliance, AppFrameWork.CoilType.nonoptimal));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }
        #endregion

        #region Validation of Test case
        /// <summary>
        /// Grades only the first stored helper and returns what ValidateSubTest returns. With no
        /// helper stored, for example when the test was not selected, the whole test is set to
        /// NOT_RUN and told to check the setup.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Writes the result object's own current TestResult back through UpdateTestResult
                // after ValidateSubTest has added its subtests.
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
        /// Each subtest is built with its index (0 for RP, 1 for the 0x38 packets, 2 for the minor
        /// version) and added to qITest once its outcome is set. A missing negotiation phase or RP
        /// packet therefore leaves qITest with the RP subtest alone.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {

                QiDataResultsModel.QITestResult Test_verify_RPPacket = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", 0);
                QiDataResultsModel.QITestResult Test_verify_PROP3_packets = new QiDataResultsModel.QITestResult($"{ testCase.TestDetailsfromSpecVersion._testID} : Verify PROP/3 Packet", 1);
                QiDataResultsModel.QITestResult Test_Verify_MinorVersion = new QiDataResultsModel.QITestResult($"{ testCase.TestDetailsfromSpecVersion._testID} : Verify Minor version of ID Packet", 2);

                //1 : Verify RP/0 packet
                AppFrameWork.QIPhaseControl NegotiationPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Negoiation, 0, 0, AppFrameWork.MsgType.RPPackets);
                // A null from GetExpectedQIphase means no negotiation phase with RP packets was
                // found; the RP subtest fails and the other two are skipped.
                if (NegotiationPhase != null)
                {
                    // PASS is set before the packet lookup and is replaced by FAIL below if
                    // GetExpectedPacketfromPhase returns null.
                    Test_verify_RPPacket.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    AppFrameWork.QIMsg RPPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(NegotiationPhase, AppFrameWork.MsgType.RPPackets, 1);
                    if (RPPacket != null)
                    {
                        // The start time is shown with at most two decimals, so 12.3456 appears as
                        // 12.35 and 12.5 as 12.5.
                        Test_verify_RPPacket.UpdateTestDesc("Tester sent RP/0 packet at " + RPPacket.dStartTime.ToString("0.##"));
                        qITest.AddTest(Test_verify_RPPacket, true);

                        //2 : Verify Prop 3 Packets
                        AppFrameWork.QIPhaseControl PtPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Power_tranfser, NegotiationPhase.index);
                        // The 0x38 packets are counted only inside the power transfer phase that
                        // GetPreviousQIPhase finds relative to the negotiation phase's index.
                        if (PtPhase != null)
                        {
                            List<AppFrameWork.QIMsg> lstqIMsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PtPhase.qIMsgs, AppFrameWork.MsgType.Proprietary_0x38);
                            // Three or more packets pass; fewer, including zero, give NOT_RUN
                            // rather than FAIL. For example, two packets give NOT_RUN with the
                            // text "Tester sent 2 PROP/3 packets".
                            if (lstqIMsgs.Count >= 3)
                            {
                                Test_verify_PROP3_packets.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                // First() cannot throw here because this branch needs at least
                                // three entries. The first packet's global index and start time
                                // are mapped, and that time serves as both the start and the end.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Test_verify_PROP3_packets, lstqIMsgs.First().GlobalPktIndex, lstqIMsgs.First().dStartTime, lstqIMsgs.First().dStartTime);
                            }
                            else
                                Test_verify_PROP3_packets.UpdateTestResult(AppFrameWork.TestResult.NOT_RUN);

                            // The count is written in both branches, so a NOT_RUN still reports
                            // how many packets were seen.
                            Test_verify_PROP3_packets.UpdateTestDesc("Tester sent " + lstqIMsgs.Count.ToString() + " PROP/3 packets");
                        }
                        else
                        {
                            Test_verify_PROP3_packets.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            Test_verify_PROP3_packets.UpdateTestResult(AppFrameWork.TestResult.NOT_RUN);
                        }
                        // Subtest 1 is added whether or not PtPhase was found, so it is present
                        // whenever this branch completes.
                        qITest.AddTest(Test_verify_PROP3_packets, true);


                        //3 : Verify minor version number
                        AppFrameWork.QIPhaseControl Configuration = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Identification_And_Configuration_Phase, NegotiationPhase.index);
                        // Find yields the first Identification message of the configuration phase,
                        // or null if there is none, and that value goes to
                        // VerifyIdentificationPacket as it is.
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
                        // The negotiation phase exists but holds no RP packet at the position
                        // asked for, so the earlier PASS becomes FAIL.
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
                // Any exception is logged with the test id and then swallowed. Subtests already
                // added to qITest stay, and later ones are not added.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Runtime, $"{testCase.TestId} --> ValidateTest()" + e?.ToString());
            }
            return result;
        }

        /// <summary>
        /// Builds the status list handed to waitforvalidMsgs. One element covers the
        /// DataPktsProRxSrc_1_0 connection packets and one the Proprietary_0x38 packets, and each
        /// carries text for the received and not-yet-received cases.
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
            StatusMessageElement TesterDataMsgs = new StatusMessageElement(AppFrameWork.MsgType.Proprietary_0x38, false, 2, AppFrameWork.MsgDecodedEnum.All);
            TesterDataMsgs.strReceivedExpData = $"Tester sent Prop/3 data packet.";
            TesterDataMsgs.strNotreceivedExpData = $"Tester yet to send Prop/3 data packet, please adjust the coil!";
            lstStatusMsgs.Add(TesterDataMsgs);

            return new StatusMessage(lstStatusMsgs, 2);
            #endregion
        }

        #endregion
    }
}
