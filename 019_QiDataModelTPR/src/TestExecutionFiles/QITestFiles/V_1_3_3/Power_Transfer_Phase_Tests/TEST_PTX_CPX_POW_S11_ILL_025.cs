/*
 * Runs a power transfer test in which the tester loops an Illegal6E_2 packet with a random
 * payload, then grades how the BSUT responds. ExecuteTestcase must run first. It loads the looping
 * packet, starts the test case, waits for the CEP and Illegal6E_2 status messages, and stores the
 * captured messages in a QIvalidationhelper. ValidateTest passes the first stored helper to
 * ValidateSubTest. That method adds up to three sub-results to the test result: the CEP packet,
 * the timing of the illegal packets, and T-terminate measured from the last illegal packet.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_ILL_025 : TCExecutionAbstract
    {
        #region Implementation of TCAbstract

        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Starts the service for this test ID. Stop_Service at the end runs whether or not the
            // test is selected.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected test sends nothing and adds no helper, so ValidateTest takes its
            // "could not capture" FAIL branch unless a helper was stored elsewhere.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lst_qiPackets = new List<QiPacket>();

                // Builds the single packet the tester will loop, typed Illegal6E_2. With
                // enableRandomPayload set, the payload filled here is not necessarily what goes on
                // air.
                QiPacket qiPacket = new QiPacket(5, 0, (byte)MsgType.Illegal6E_2, 0);
                qiPacket.payload = new List<byte>();
                qiPacket.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x66));
                qiPacket.PreambleCount = 0;
                qiPacket.enableRandomPayload = true;
                lst_qiPackets.Add(qiPacket);
                // Clears state from the previous test case before the new packet list is loaded,
                // so packets from an earlier test are not looped as well.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Item_0, lst_qiPackets);

                // Execute Testcase
                ObjComm.StartTestCase_V_1_3(5, ObjComm.sPATXcoiltype, SectionID.Protocol_PTU_SentdataIllegalPackets);

                // The two interactions run in this order, Item_2 then Item_1, before waiting for
                // messages.
                ObjComm.Pol_UserInteractions(TestAction.Item_2, ObjComm.sPATXcoiltype);
                ObjComm.Pol_UserInteractions(TestAction.Item_1, ObjComm.sPATXcoiltype);
                // Blocks until the status messages built by AddStatusMsgs are seen or the
                // three-minute timing parameter runs out.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the captured messages. ValidateTest reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MiscellaneousTests, ObjComm.sPATXcoiltype));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The sub-test adds its results to TestResultObject. The next line then writes
                // back that object's own TestResult after the additions.
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                // All three sub-results are created up front. Each is added to qITest only on the
                // branch that reaches it, so a failure early on records only qITest1.
                QITestResult qITest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", 1);
                QITestResult qITest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/6e packet", 2);
                QITestResult qITest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);
                double dStartTime0 = 0;


                // Without a power transfer phase, no packet checks can run, and the whole test is
                // recorded as a qITest1 failure.
                QIPhaseControl powerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 20);
                if (powerTransferPhase != null)
                {
                    QIMsg CEP_Packet = ObjComm.objhelper.GetExpectedPacketfromPhase(powerTransferPhase, MsgType.CEP);
                    if (CEP_Packet != null)
                    {
                        // A CEP packet only has to be present to pass. Its start time is used as
                        // both the start and the end of the mapped timing.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, CEP_Packet.GlobalPktIndex, CEP_Packet.dStartTime, CEP_Packet.dStartTime);
                        qITest1.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(qITest1);

                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(powerTransferPhase, MsgType.Illegal6E_2);
                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                            // Both bounds are strict. For example, with CEP at 100, a start of 105
                            // passes, while 102 or 108 fails.
                            if ((Illegal_pkt.dStartTime < CEP_Packet.dStartTime + 8) && (Illegal_pkt.dStartTime > CEP_Packet.dStartTime + 2))
                                qITest2.UpdateTestResult(TestResult.PASS);
                            else qITest2.UpdateTestResult(TestResult.FAIL);

                            qITest2.UpdateTestDesc("Tester sent ADT/6e packet at " + Illegal_pkt.dStartTime.FormatTime(Units.mSec) + " Limits[ " + (CEP_Packet.dStartTime + 2).FormatTime(Units.mSec) + "~" + (CEP_Packet.dStartTime + 8).FormatTime(Units.mSec) + " ]");

                            // Collects every Illegal6E_2 packet in the phase. Illegal_pkt is then
                            // rebound to the last one, so the T-terminate search below starts
                            // after the final illegal packet rather than the first.
                            List<QIMsg> TestResultIllegalMSgs = powerTransferPhase.qIMsgs.FindAll(x => x.msgType == MsgType.Illegal6E_2);

                            if (TestResultIllegalMSgs.Count > 0) Illegal_pkt = (TestResultIllegalMSgs.Last());
                            else Illegal_pkt = null;

                            qITest2.UpdateTestDesc("Tester sent " + TestResultIllegalMSgs.Count.ToString() + " consecutive ADT/6e packets.");
                            // Checks the spacing of the consecutive illegal packets against the
                            // two limits, 5000 and 3000. The result goes into qITest2.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qITest2, TestResultIllegalMSgs, 5000, 3000);

                            qITest.AddTest(qITest2);

                            // Find returns the first match, and it searches the whole capture, not
                            // just the phase. So these are the earliest message of type 4066 and
                            // the earliest assertion of type 4105 after the last illegal packet.
                            QIMsg Fod_msg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime);
                            AssersionMsg Assertion = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);

                            if (Fod_msg != null)
                            {
                                // If an assertion is present, T-terminate is taken from coil
                                // voltage. Otherwise it is measured from the type 4066 message.
                                if(Assertion != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qITest3, Assertion, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else ObjComm.objhelper.GetT_terminate(qITest3, Fod_msg, Illegal_pkt, testCase.m_MeasurementObj);

                                // Looks back from the type 4066 message's index for the nearest
                                // earlier Power2Status signal message.
                                QIMsg Power2Status = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Power2Status, MsgCategory.PHM_SIG_MESSAGE, 0, Fod_msg.iMsgInd);
                                double Fod_Start = Fod_msg.dStartTime;
                                double? Power2_Start = (Power2Status != null ? (double?)Power2Status.dStartTime : null);
                                // Lifted nullable arithmetic gives null when no Power2Status was
                                // found. A null difference compares false against 60, so no FAIL
                                // is set. For example, 150 minus 80 gives 70, which exceeds 60 and
                                // fails.
                                double? dProcedureTime_ms = (Fod_Start - Power2_Start );
                                double dExpProcedureTime_ms = 60;
                                if ((dProcedureTime_ms > dExpProcedureTime_ms) && dProcedureTime_ms != null)
                                {
                                    qITest3.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    qITest3.UpdateTestResult(TestResult.FAIL);
                                    if (Power2Status != null) ModuleHelperTPR.Map_TestResult_Index_Timing(qITest3, Fod_msg.GlobalPktIndex, Fod_msg.dStartTime, Power2Status.dStartTime);
                                }

                                qITest.AddTest(qITest3);
                            }
                            else
                            {
                                // No type 4066 message after the last illegal packet means the
                                // power signal was not removed, so T-terminate fails.
                                qITest3.UpdateTestDesc("BSUT didn't removed power signal");
                                qITest3.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(qITest3);
                            }

                        }
                        else
                        {
                            // When no illegal packet appears in the phase, the phase's last
                            // message becomes the reference for termination. If the list is empty,
                            // Last throws, and the catch below logs the exception.
                            CEP_Packet = powerTransferPhase.qIMsgs.Last();
                            // Looks for the Power phase that follows the power transfer phase's
                            // index, then checks termination against its End_Power_Transfer
                            // packet. The Illegal6E_2 message length is passed to this check.
                            QIPhaseControl phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power, powerTransferPhase.index, 1);
                            if (phase != null)
                            {
                                var EPT = ObjComm.objhelper.GetExpectedPacketfromPhase(phase, MsgType.End_Power_Transfer);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qITest3, CEP_Packet, EPT, MsgType.Illegal6E_2.GetMsgLengthfromEnum());
                            }
                            else
                            {
                                qITest3.UpdateTestDesc("BSUT didn't removed power signal");
                                qITest3.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(qITest3);
                        }
                    }
                    else
                    {
                        qITest1.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        qITest1.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(qITest1);
                    }
                }
                else
                {
                    qITest1.UpdateTestDesc("BSUT could not enter into Power Transfer phase with ADT/6e,Verify the setup and re run");
                    qITest1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITest1);
                }


            }
            catch (Exception ex)
            {
                // Sub-results added before the exception stay in qITest. The exception is only
                // logged as a warning with the test ID.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode_Warning, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return retVal;

        }

        /// <summary>
        /// Builds the status messages waitforvalidMsgs watches for. Each element gives the prompt
        /// shown when its message, CEP or Illegal6E_2, has or has not been received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            StatusMessageElement element1 = new StatusMessageElement(MsgType.CEP, false, 1);
            element1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            element1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsgs.Add(element1);
            StatusMessageElement element2 = new StatusMessageElement(MsgType.Illegal6E_2, false, 2);
            element2.strReceivedExpData = "Tester sent ADT/6e data packet.";
            element2.strNotreceivedExpData = "Tester yet to send ADT/6e data packet, please adjust the coil!";
            statusMsgs.Add(element2);
            return new StatusMessage(statusMsgs, 2);
        }

        #endregion Implementation of TCAbstract
    }

}
