/*
 * Drives and judges a test in which the tester loops a Charge Status packet with payload byte 50.
 * The packet's count, content and timing are then checked against the first Control Error of the
 * power transfer phase. ExecuteTestcase loads the packet, runs the session through the
 * TestAction.Pol and TestAction.UnPol prompts, waits for the entries from AddStatusMsgs and stores
 * the trace in qIvalidationhelpers. ValidateTest must run after it, because it passes the first
 * stored trace to ValidateSubTest. ValidateSubTest reports up to three sub-results: the Charge
 * Status packets, the Control Error and the Charge Status timing.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_OPT_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool functionStatus = false;

            // Start_Service is paired with Stop_Service at the end of the method, which runs
            // whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223); 

            // An unselected test sends nothing and adds no entry to qIvalidationhelpers.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> qipacketList = new List<QiPacket>();

                QiPacket qiPacket = new QiPacket(Convert.ToDouble(5), 0, (byte)MsgType.Charge_Status,0);
                // The single payload byte 50 is the same value later passed to
                // VerifyChargeStatusPacket as the expected content.
                qiPacket.payload = new List<byte> { 50 };
                qiPacket.PreambleCount = 0;
                qipacketList.Add(qiPacket);

                // Clearing comes before LoopPacketwithTimer, so the packet list is loaded onto a
                // cleared tester.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.NEGOTIATION, qipacketList);
                ObjComm.StartTestCase_V_1_3(6, CoilType.StdPower, SectionID.V12_PhaseTest_MID,
                            false, false, null, false, -1, true, 0,
                            false, false, -1,
                            QISpecVersion.V1_3_3_ALL);
                ObjComm.Pol_UserInteractions(TestAction.Pol, CoilType.StdPower, true, true);
                ObjComm.Pol_UserInteractions(TestAction.UnPol, CoilType.StdPower, true, true);
                // The wait takes 180 as its first argument and starts from message index
                // iFWmsupdateCount, so the helper below gets the messages captured from that index
                // on.
                ObjComm.waitforvalidMsgs(180,iPrevIndex:ObjComm.iFWmsupdateCount, statusmsgdatalst:AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 
                    ComplianceSubtestEnum.V12_OPT, 
                    CoilType.StdPower));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return functionStatus;
        }
        public override bool ValidateTest()
        {
            bool functionStatus = false;
            // An empty list means no trace was captured. The test is then failed with a setup
            // message and ValidateSubTest is never called.
            if (qIvalidationhelpers.Count > 0)
            {
                functionStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
          
            return functionStatus;
        }
        public override bool ValidateSubTest(QITestResult qITest, QiDataModelTPR.QIvalidationhelper qIvalidationhelper)
        {
            bool functionStatus = false;
            try
            {

                // The sub-results are numbered 1 to 3 and are added in that order when a Control
                // Error is found. On the other paths only sub-result 2 is reported.
                QITestResult VerifyCSTPkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Charge Status Packet", 1);
                QITestResult verifyControlError = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error Packet", 2);
                QITestResult verifychargeStatus = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure timing of CHS packet ", 3);


                // The power transfer phase is looked up with MsgType.Charge_Status. A null result
                // reports only sub-result 2, carrying the phase failure text.
                QIPhaseControl PT_qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                    Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Charge_Status);
                if (PT_qIPhaseControl != null)
                {
                    QIMsg ExpectedCE = ObjComm.objhelper.GetExpectedPacketfromPhase(PT_qIPhaseControl, MsgType.Control_Error, 1);
                    if (ExpectedCE != null)
                    {
                        verifyControlError.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(verifyControlError, ExpectedCE.GlobalPktIndex, ExpectedCE.dStartTime,
                            ExpectedCE.dStartTime);
                        var chsPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PT_qIPhaseControl.qIMsgs,
                            MsgType.Charge_Status);
                        // Five or more Charge Status packets in the phase pass sub-result 1 and
                        // map it to the first of them. Fewer give NA rather than FAIL: four
                        // packets give NA with the description "Tester sent 4 CHS packets".
                        if (chsPackets.Count >= 5)
                        {
                            VerifyCSTPkt.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(VerifyCSTPkt, chsPackets.First().GlobalPktIndex, chsPackets.First().dStartTime,
                                chsPackets.First().dStartTime);
                        }
                        else
                            VerifyCSTPkt.UpdateTestResult(TestResult.NA);
                        VerifyCSTPkt.UpdateTestDesc("Tester sent " + chsPackets.Count + " CHS packets");
                        // The first Charge Status packet drives both the content check and the
                        // timing window. Sub-result 1, already set by the count above, goes to
                        // VerifyChargeStatusPacket together with the expected byte 50.
                        QIMsg ChargeStatus = ObjComm.objhelper.GetExpectedPacketfromPhase(PT_qIPhaseControl, MsgType.Charge_Status, 1);
                        if (ChargeStatus != null)
                        {
                            //Validate CS Packet for more details
                            ObjComm.objhelper.VerifyChargeStatusPacket(VerifyCSTPkt, ChargeStatus,50);
                            // The window is exclusive on both ends. With the Control Error at
                            // 20.0, the packet must start after 22.0 and before 28.0.
                            if (ChargeStatus.dStartTime < (ExpectedCE.dStartTime+8) && ChargeStatus.dStartTime > ExpectedCE.dStartTime + 2)
                                verifychargeStatus.UpdateTestResult(TestResult.PASS);
                            else
                                verifychargeStatus.UpdateTestResult(TestResult.FAIL);
                            verifychargeStatus.UpdateTestDesc("Tester sent CHS packet at " + StaticHelpers.FormatTime(ChargeStatus.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(ExpectedCE.dStartTime + 2) + "~" + StaticHelpers.FormatTime(ExpectedCE.dStartTime + 8) + " ]");
                            // All Charge Status packets in the phase go to the consecutive-timing
                            // check, which also updates sub-result 3.
                            var chsPkt = PT_qIPhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.Charge_Status);
                          
                            //Validate tx timing
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(verifychargeStatus, chsPkt, 5000,3000);

                        }
                        else
                        {

                            // Without a Charge Status packet, sub-result 3 fails. Sub-results 1
                            // and 2 are still added below.
                            verifychargeStatus.UpdateTestResult(TestResult.FAIL);
                            verifychargeStatus.UpdateTestDesc("Tester failed to send Charge Status Packet .");
                        }
                        qITest.AddTest(VerifyCSTPkt, true);
                        qITest.AddTest(verifyControlError, true);
                        qITest.AddTest(verifychargeStatus, true);
                    }
                    else
                    {                       
                        // A phase without a Control Error reports only sub-result 2, as failed.
                        verifyControlError.UpdateTestResult(TestResult.FAIL);
                        verifyControlError.UpdateTestDesc("Tester failed to send Control error Packet .");
                        qITest.AddTest(verifyControlError, true);
                    }
                }
                else
                {
                    verifyControlError.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 CHS packets.");
                    verifyControlError.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(verifyControlError, true);
                }
            }
            catch (Exception ex)
            {
                // An exception ends validation with a debug log entry. Sub-results already added
                // to qITest remain in it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }


            return functionStatus;
        }

        /// <summary>
        /// Builds the watch list for waitforvalidMsgs, Control Error first and then Charge Status.
        /// Each element pairs a message type and order number with the operator text for when it
        /// has and has not been seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Control_Error, false, 1);
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);

            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Charge_Status, false, 2);          
            statusMessageElement1.strReceivedExpData = "Tester sent CHS data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send CHS data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement1);

            StatusMessage statusMessage = new StatusMessage(statusMessageElements, 2);
            return statusMessage;
        }

        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }
    }
}
