/*
 * Runs one power-transfer-phase test in which the tester is configured with a proprietary packet
 * whose header byte is 0xC4, then checks the captured message log. ExecuteTestcase starts the
 * service, builds the payload and drives the start and stop interactions. It then waits for the
 * prompts built by AddStatusMsgs and stores the captured messages as a validation helper.
 * ValidateTest takes the first stored helper and passes it to ValidateSubTest, which checks three
 * things: the RP/0 packet in the power transfer phase, at least three 0xC4 packets in the earlier
 * calibration phase, and the identification packet from the configuration phase. ExecuteTestcase
 * must run before ValidateTest, because the helper list is filled only there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using TelroTra;
using AppFrameWork;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_OPT_031 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool Btest = false;
            // The service is started before the selection check and stopped at the end in both
            // cases, so an unselected test still opens and closes it.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // When the test is not selected, nothing is captured, so ValidateTest finds an empty
            // helper list and reports NA.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> pBytes = new List<byte>();
                // The payload begins with header byte 0xC4, which matches the Proprietary_0xC4
                // type that ValidateSubTest counts and AddStatusMsgs waits for; UpdatePayload
                // supplies the bytes that follow it.
                pBytes.Add(0xC4);
                pBytes.AddRange(ObjComm.objhelper.UpdatePayload(0xC4));
                // Called before StartTestCase_V_1_3 so that the previous test case is cleared
                // before the new configuration and payload are sent.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                ObjComm.StartTestCase_V_1_3(53, CoilType.HeadRoom, SectionID.A11_S3_9, false, false, pBytes, false, -1, true);
                ObjComm.Pol_UserInteractions(TestAction.TestStart, CoilType.HeadRoom);

                // The start and stop interactions are separated by a WaitFor(500) pause, and the
                // messages are gathered afterwards by waitforvalidMsgs.
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.TestStop, CoilType.HeadRoom);
                // Waits, starting from the count held in iFWmsupdateCount, for the Ping and 0xC4
                // prompts from AddStatusMsgs; the messages read by Getupdatedmsgs are then wrapped
                // for the FullMandatory subtest on the HeadRoom coil.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FullMandatory, CoilType.HeadRoom));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return Btest;
        }

        public override bool ValidateTest()
        {
            bool val = false;
            // Only the first helper is validated; an empty list means ExecuteTestcase captured
            // nothing, for example because the test was not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                //2.0.0
                val = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                //End of 2.0.0
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return val;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool val = false;
            try
            {
                // The three sub-results carry indices 0, 1 and 2 and are added to qITest in that
                // order, but t2 and t3 are added only when the RP/0 packet is found.
                QITestResult t1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", 0);
                QITestResult t2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PROP/16 Packet", 1);
                QITestResult t3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet", 2);

                QIPhaseControl Rp0QiPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.RP0);
                // t1 is marked PASS as soon as a power transfer phase with RP/0 is found, and is
                // overwritten with FAIL below if the packet cannot be located inside that phase.
                if (Rp0QiPhase != null)
                {
                    t1.UpdateTestResult(TestResult.PASS);
                    QIMsg rp0Msg = ObjComm.objhelper.GetExpectedPacketfromPhase(Rp0QiPhase, MsgType.RP0, 1);
                    if (rp0Msg != null)
                    {
                        t1.UpdateTestDesc(string.Format("Tester sent RP/0 packet at {0}", rp0Msg.dStartTime.ToString("0.##")));
                        qITest.AddTest(t1);

                        // The search looks back from the RP/0 phase's index, so only a calibration
                        // phase that came before that power transfer phase counts.
                        QIPhaseControl calibrationPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, Rp0QiPhase.index);
                        if (calibrationPhase != null)
                        {
                            var propMsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(calibrationPhase.qIMsgs, MsgType.Proprietary_0xC4);
                            // Three or more 0xC4 packets pass; fewer gives NA rather than FAIL, so
                            // two packets yield NA with the text "Tester sent 2 PROP/16 packets".
                            if (propMsgs.Count >= 3)
                            {
                                t2.UpdateTestResult(TestResult.PASS);
                                // The first matching packet's global index is recorded, and its
                                // start time is passed for both timing arguments.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(t2, propMsgs.First().GlobalPktIndex, propMsgs.First().dStartTime, propMsgs.First().dStartTime);
                            }
                            else
                                t2.UpdateTestResult(TestResult.NA);

                            t2.UpdateTestDesc(string.Format("Tester sent {0} PROP/16 packets", propMsgs.Count));
                        }
                        else
                        {
                            t2.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            t2.UpdateTestResult(TestResult.NA);
                        }
                        qITest.AddTest(t2);

                        QIPhaseControl configurationPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, Rp0QiPhase.index);
                        if (configurationPhase != null)
                        {
                            // t3 is handed to VerifyIdentificationPacket together with the first
                            // IDH message of the configuration phase, which is null from Find when
                            // there is none; this branch sets no result on t3 itself.
                            ObjComm.objhelper.VerifyIdentificationPacket(t3, configurationPhase.qIMsgs.Find(x => x.msgType == MsgType.IDH), -1, 2, 1);
                        }
                        else
                        {
                            t3.UpdateTestDesc("BSUT could not enter into Configuration Phase.");
                            t3.UpdateTestResult(TestResult.NA);
                        }

                        qITest.AddTest(t3);
                    }
                    else
                    {
                        t1.UpdateTestResult(TestResult.FAIL);
                        t1.UpdateTestDesc("Tester failed to send RP/0 Packet .");
                        qITest.AddTest(t1);
                    }
                }
                else
                {
                    t1.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    t1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(t1);
                }
            }
            catch (Exception ex)
            {
                // An exception ends validation early and is only logged; sub-results already added
                // to qITest stay in place, and val is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WriteDebugInfo, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return val;
        }

        /// <summary>
        /// Builds the prompt list that waitforvalidMsgs uses: Ping for communication and the 0xC4
        /// packet for this test, each with a text for the received case and one for the
        /// not-received case.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsg = new List<StatusMessageElement>();
            StatusMessageElement smech1 = new StatusMessageElement(MsgType.Ping, false, 1);
            smech1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            smech1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMsg.Add(smech1);

            StatusMessageElement smech2 = new StatusMessageElement(MsgType.Proprietary_0xC4, false, 2);
            smech2.strReceivedExpData = "Tester sent Prop/16 data packet.";
            smech2.strNotreceivedExpData = "Tester yet to send Prop/16 data packet, please adjust the coil!";
            StatusMsg.Add(smech2);

            return new StatusMessage(StatusMsg, 2);
        }
    }
}
