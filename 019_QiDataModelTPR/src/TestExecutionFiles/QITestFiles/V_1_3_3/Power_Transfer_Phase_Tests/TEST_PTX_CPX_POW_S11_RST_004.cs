/*
 * Runs a power transfer test in which the tester is given a one-packet control error loop list,
 * then checks how power transfer ends. ExecuteTestcase clears the previous case and loads that
 * list before starting the case. It then prompts for the PSU and waits until a received power
 * packet and an end power transfer packet are seen. ValidateSubTest verifies the power transfer
 * phase and times the first EPT against the first received power packet. It also checks spacing
 * between all EPT packets and measures the delay from EPT to the next ping, storing that delay as
 * a measurement.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using PacketModuleLib;

using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_RST_004 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool _retVal = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lsQiPackets = new List<QiPacket>();
                // The loop list holds only this packet, with a one-byte payload taken from
                // RXREP.CE_2 and a preamble count of 0.
                QiPacket qippacket1 = new QiPacket(5, (byte)MsgType.Control_Error, 2/*primary type CEP*/, 0, false, false)
                {
                    payload = new List<byte> { (byte)RXREP.CE_2 },
                    PreambleCount = 0
                };
                lsQiPackets.Add(qippacket1);
                // The previous case is cleared and the packet list loaded before
                // StartTestCase_V_1_3, so the loop setup is in place when the case starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Negotiation_0, lsQiPackets);
                ObjComm.StartTestCase_V_1_3(18, CoilType.WPC_15W, SectionID.Power_Transfer_Phase, false, false);//start test case
                ObjComm.Pol_UserInteractions(TestAction.RemoveTX, CoilType.WPC_15W);
                ObjComm.Pol_UserInteractions(TestAction.PlacePSU, CoilType.WPC_15W);
                // Waits on the two elements from AddStatusMsgs: the received power packet and the
                // EPT packet.
                ObjComm.waitforvalidMsgs(10, 180/*3*60 2 Act time*/, ObjComm.iFWmsupdateCount, AddStatusMsgs());  
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.WPC_15W));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return _retVal;
        }//public override bool ExecuteTestcase()
        public override bool ValidateTest()
        {
            bool _retVal = false;
            // Only the first helper is validated; an empty list means nothing was captured, and
            // the case is marked NOT_EXECUTED.
            if (qIvalidationhelpers.Count > 0)
            {
                _retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return _retVal;
        }//public override bool ValidateTest()
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _retVal = false;
            try
            {
                //Opn a Test step for Verifying Power Transfer Phase
                QITestResult qITestPTE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult qITestEPT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT packet", 2);
                QITestResult qITestTNextPing = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T nextping", 3);

                // The phase search is keyed on End_Power_Transfer. A null result goes to the final
                // else, which marks step 1 NOT_EXECUTED and adds neither the EPT step nor the next
                // ping step.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.End_Power_Transfer);
                if (qIPhase != null)
                {
                    //Pass Power Transfer Phase
                    qITestPTE.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestPTE, true);
                    //Analyze EPT packet
                    QIMsg reliablePacket = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.ReceivedPowerPacket, 1);
                    QIMsg eptPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.End_Power_Transfer, 1);
                    // There are three outcomes. An EPT without a received power packet is
                    // NOT_EXECUTED. With both present, all timing checks run. With no EPT, the EPT
                    // step is NOT_EXECUTED. The next ping step is added only when both packets are
                    // present.
                    if (eptPacket != null && reliablePacket == null)
                    {
                        qITestEPT.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qITestEPT.UpdateTestDesc("Unable to verify EPT packet timing since there is no received power packet.");
                        qITest.AddTest(qITestEPT, true);
                    }
                    else if (eptPacket != null)
                    {
                        // The EPT must start strictly between 2 and 8 seconds after the received
                        // power packet starts, e.g. RP at 10.0 s gives a window of 12.0 to 18.0 s.
                        // reliablePacket is checked for null before this branch.
                        if (eptPacket.dStartTime < (reliablePacket.dStartTime + 8)
                            && eptPacket.dStartTime > (reliablePacket.dStartTime + 2))
                            qITestEPT.UpdateTestResult(TestResult.PASS);
                        else
                            qITestEPT.UpdateTestResult(TestResult.NOT_EXECUTED);

                        // The description shows the actual EPT start time beside the 2 s and 8 s
                        // bounds taken from the received power packet.
                        qITestEPT.UpdateTestDesc("Tester sent EPT packet at " + StaticHelpers.FormatTime(eptPacket.dStartTime)
                            + " Limits[ " + StaticHelpers.FormatTime(reliablePacket.dStartTime + 2) + "~" + StaticHelpers.FormatTime(reliablePacket.dStartTime + 8) + " ]");

                        // Every EPT packet in the phase, not only the first, goes to the
                        // consecutive timing check, with the 5000 and 3000 arguments passed as
                        // given.
                        List<QIMsg> lsobs = qIPhase.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer);
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(qITestEPT, lsobs, 5000, 3000);

                        // Maps the EPT step to the first EPT packet's index and to its start and
                        // stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestEPT, eptPacket.GlobalPktIndex, eptPacket.dStartTime, eptPacket.dStopTime);
                        qITest.AddTest(qITestEPT, true);

                        //Analyze T next ping
                        QIMsg nextPing = ObjComm.objhelper.GetValidNextPingWithQImsg(qIvalidationhelper.qIMsgs, eptPacket.dStopTime);
                        if(nextPing != null)
                        {
                            double timing = 0;
                            // The delay runs from the end of the EPT packet to the start of the
                            // ping, in seconds.
                            timing = nextPing.dStartTime - eptPacket.dStopTime;
                            // The window is inclusive, from 60 to 500 ms. For example, EPT stop at
                            // 20.000 s and ping start at 20.250 s gives 0.250, a PASS, while a
                            // delay of 0.040 is a FAIL.
                            if (timing >= 0.060 && timing <= 0.500)
                                qITestTNextPing.UpdateTestResult(TestResult.PASS);
                            else
                                qITestTNextPing.UpdateTestResult(TestResult.FAIL);

                            qITestTNextPing.UpdateTestDesc("Measured T nextping is " + StaticHelpers.FormatTime(timing)
                               + " at " + StaticHelpers.FormatTime(eptPacket.dStartTime) + " Limits[60 mS ~ 500 mS]");

                            // Maps the step to the EPT index and to the span from EPT stop to ping
                            // start.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestTNextPing, eptPacket.GlobalPktIndex, eptPacket.dStopTime, nextPing.dStartTime);

                            // The measurement is stored in milliseconds, so 0.250 s becomes 250,
                            // keyed by the ping start time as text. No measurement is stored when
                            // no ping is found.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Timing_T_NextPing_EPT,
                                nextPing?.dStartTime.ToString(),
                                timing * 1000,
                                Measurement_Unit.Millisecond, Measurement_Unit_Prefix.Milli
                                ));
                        }
                        else
                        {
                            // A missing ping is NOT_EXECUTED, not FAIL, and the step is still
                            // added below.
                            qITestTNextPing.UpdateTestResult(TestResult.NOT_EXECUTED);
                            qITestTNextPing.UpdateTestDesc("BSUT could not able to enter ping phase after EPT packet.");
                        }
                        qITest.AddTest(qITestTNextPing, true);
                    }
                    else
                    {
                        qITestEPT.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qITestEPT.UpdateTestDesc("Unable to measure T nextping since there is no EPT packet.");
                        qITest.AddTest(qITestEPT, true);
                    }
                }
                else
                {
                    qITestPTE.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase with EPT data packet.");
                    qITestPTE.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qITest.AddTest(qITestPTE, true);
                }
            }//end of try
            catch (Exception exc)
            {
                // Exceptions are logged and swallowed, so steps already added stay on qITest and
                // later ones are absent.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + exc);
            }
            return _retVal;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lsStatusMessageElements = new List<StatusMessageElement>();

            // The first element waits for a received power packet matched by its decoded ID.
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.ReceivedPowerPacket, false, 1, MsgDecodedEnum.ID);
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lsStatusMessageElements.Add(statusMessageElement);

            // The second element waits for the EPT packet; the 2 passed to StatusMessage equals
            // the number of elements in the list.
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.End_Power_Transfer, false, 2, MsgDecodedEnum.ID);
            statusMessageElement1.strReceivedExpData = "Tester sent EPT/rst data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send EPT/rst data packet, please adjust the coil!";
            lsStatusMessageElements.Add(statusMessageElement1);

            return new StatusMessage(lsStatusMessageElements, 2);
        }
    }
}
