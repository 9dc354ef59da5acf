/*
 * Drives and judges a test in which the tester loops a Prop0x18 packet during power transfer. The
 * packets' count, decoded value and timing are then checked against the first Control Error.
 * ExecuteTestcase loads the packet, runs the session through the TestAction.Pol and
 * TestAction.UnPol prompts, waits for the entries from AddStatusMsgs and stores the trace in
 * qIvalidationhelpers. ValidateTest must run after it, because it passes the first stored trace to
 * ValidateSubTest. ValidateSubTest reports up to three sub-results: the Prop0x18 packets, the
 * Control Error and the Prop0x18 timing.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_OPT_002 : TCExecutionAbstract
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

                // The list holds a single packet of type Prop0x18. Its payload starts from
                // UpdatePayload for that type, enableRandomPayload is set on top of it, and
                // PreambleCount is 0.
                QiPacket qiPacket = new QiPacket(Convert.ToDouble(5), 0, (byte)MsgType.Prop0x18,0);
                qiPacket.payload = new List<byte>();
                qiPacket.payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.Prop0x18));
                qiPacket.PreambleCount = 0;
                qiPacket.enableRandomPayload = true;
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
            // The sub-results are built before the try block and numbered 1 to 3. They are added
            // in that order when a Control Error is found; on the other paths only sub-result 2 is
            // reported.
            QITestResult verify0x18Pkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/1e Packet", 1);
            QITestResult verifyControlError = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error Packet", 2);
            QITestResult verifyPropPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure timing of Proprietary packet ", 3);
            try
            {
                // The power transfer phase is looked up with MsgType.Prop0x18. A null result
                // reports only sub-result 2, carrying the phase failure text.
                QIPhaseControl PT_qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Prop0x18);
                if (PT_qIPhaseControl != null)
                {
                    // The first Control Error in the phase is the time reference for the window
                    // below.
                    QIMsg ExpectedCE = ObjComm.objhelper.GetExpectedPacketfromPhase(PT_qIPhaseControl, MsgType.Control_Error, 1);
                    if (ExpectedCE != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(verifyControlError, ExpectedCE.GlobalPktIndex, ExpectedCE.dStartTime, ExpectedCE.dStartTime);
                        verifyControlError.UpdateTestResult(TestResult.PASS);
                        var prop1eMsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PT_qIPhaseControl.qIMsgs, MsgType.Prop0x18);
                        // Five or more Prop0x18 packets in the phase pass sub-result 1 and map it
                        // to the first of them. Fewer give NA, though the decoded-value check
                        // below can still change that result.
                        if (prop1eMsgs.Count >= 5)
                        {
                            verify0x18Pkt.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(verify0x18Pkt, prop1eMsgs.First().GlobalPktIndex, prop1eMsgs.First().dStartTime,
                                prop1eMsgs.First().dStartTime);
                        }
                        else
                            verify0x18Pkt.UpdateTestResult(TestResult.NA);
                        verify0x18Pkt.UpdateTestDesc("Tester sent " + prop1eMsgs.Count + " PROP packets");
                        // ChargeStatus here holds the first Prop0x18 packet in the phase. It sets
                        // both the timing window and the decoded-value check.
                        QIMsg ChargeStatus = ObjComm.objhelper.GetExpectedPacketfromPhase(PT_qIPhaseControl, MsgType.Prop0x18, 1);
                        if (ChargeStatus != null)
                        {
                            // The window is exclusive on both ends. With the Control Error at
                            // 20.0, a start of 21.9 or 28.0 fails, while 25.0 passes.
                            if (ChargeStatus.dStartTime < (ExpectedCE.dStartTime + 8) && ChargeStatus.dStartTime > ExpectedCE.dStartTime + 2)
                                verifyPropPacket.UpdateTestResult(TestResult.PASS);
                            else
                                verifyPropPacket.UpdateTestResult(TestResult.FAIL);
                            verifyPropPacket.UpdateTestDesc("Tester sent Proprietary/1e packet at " + StaticHelpers.FormatTime(ChargeStatus.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(ExpectedCE.dStartTime + 2) + "~" + StaticHelpers.FormatTime(ExpectedCE.dStartTime + 8) + " ]");
                            // chsPkt holds every Prop0x18 packet in the phase for the
                            // consecutive-timing check, which also updates sub-result 3.
                            var chsPkt = PT_qIPhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.Prop0x18);
                           
                            //Validate tx timing
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(verifyPropPacket, chsPkt, 5000,3000);
                            //0x18 Pkt validation
                            var Prop_0x18_Pkt = ObjComm.objhelper.GetQIdecodedElement(ChargeStatus.iMsgElements, MsgDecodedEnum.MFG_Info_Req);
                            // The decoded MFG_Info_Req element's ParamValue must equal the numeric
                            // value of MsgType.Prop0x18. This result overrides the count-based one
                            // on sub-result 1. Three packets with a matching value end as PASS,
                            // and six with a mismatch end as FAIL.
                            if (Prop_0x18_Pkt.ParamValue == (int)MsgType.Prop0x18)
                            {
                                verify0x18Pkt.UpdateTestResult(TestResult.PASS);
                                verify0x18Pkt.UpdateTestDesc("Tester sent " + ChargeStatus.msgType.ToString() + " at " +
                                   StaticHelpers.FormatTime(ChargeStatus.dStartTime));
                            }
                            else
                            {
                                verify0x18Pkt.UpdateTestResult(TestResult.FAIL);
                                verify0x18Pkt.UpdateTestDesc("Tester unable to send Prop 0x18 data packet");
                            }
                              
                        }
                        else
                        {

                            // Without a Prop0x18 packet, sub-result 3 fails. Sub-results 1 and 2
                            // are still added below.
                            verifyPropPacket.UpdateTestResult(TestResult.FAIL);
                            verifyPropPacket.UpdateTestDesc("Tester failed to send Proprietary Packet .");
                        }
                        qITest.AddTest(verify0x18Pkt, true);
                        qITest.AddTest(verifyControlError, true);
                        qITest.AddTest(verifyPropPacket, true);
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
                    verifyControlError.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Prop 0x18 packets.");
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
        /// Builds the watch list for waitforvalidMsgs, Control Error first and then Prop0x18. Each
        /// element pairs a message type and order number with the operator text for when it has and
        /// has not been seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Control_Error, false, 1);
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);

            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Prop0x18, false, 2);          
            statusMessageElement1.strReceivedExpData = "Tester sent Proprietary data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send Proprietary data packet, please adjust the coil!";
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
