/*
 * Tests that the device under test stops after the tester's ID packet and then goes back to
 * pinging, using test case 6 in Section7 with the large coil. ExecuteTestcase captures the trace
 * until an ID packet is seen. ValidateSubTest finds the ID packet in the power transfer phase and
 * checks that the next message is not a data packet. It then requires a power save phase and
 * measures T_nopower from the end of its CC packet to the next valid ping. When no ping packet is
 * found, a firmware assertion of PING_PHASE_TEST_PASS supplies the ping time instead. Each
 * T_nopower value is also stored as a millisecond measurement on the test case.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    internal class TEST_PTX_CPX_PNG_SXF_RST_001 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bPassed = false;

            ObjComm.Start_Service(testCase.TestId.ToString());
            // An unselected case stores no helper, and ValidateTest then reports
            // FAIL_INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(6, CoilType.LargeCoil, SectionID.Section7);
                ObjComm.Pol_UserInteractions(TestAction.PlaceLargeCoil, CoilType.LargeCoil);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.LargeCoil);
                // Waits for the ID packet from AddStatusMsgs before the captured messages are
                // snapshotted.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Required, CoilType.LargeCoil));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());

            return bPassed;
        }

        public override bool ValidateTest()
        {
            bool bPassed = false;

            if (qIvalidationhelpers.Count > 0)
            {
                bPassed = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return bPassed;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bPassed = false;
            try
            {
                QITestResult QidDataPackets = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify not to send data packets after ID packet", 1);
                QITestResult QidTNoPower = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_nopower", 2);
                double dTnoPower =0;

                // The ID packet is taken from the first power transfer phase found.
                QIPhaseControl idPhasePacket = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 1);
                QIMsg IDPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(idPhasePacket, MsgType.Identification, 1);

                
                if(IDPacket != null)
                {
                    ModuleHelperTPR.Map_TestResult_Index_Timing(QidDataPackets, IDPacket.GlobalPktIndex, IDPacket.dStartTime, IDPacket.dStopTime);

                    // Gets the message that directly follows the ID packet in the full trace.
                    QIMsg res = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, IDPacket);
                    // A CC message right after ID records nothing here, so QidDataPackets is later
                    // set to PASS if a power save phase follows. When res is null, neither
                    // comparison matches and the result is likewise left open.
                    if (res?.msgType == MsgType.CC)
                    {
                        //Skip Further Validations
                    }
                    else if(res?.msgCategory == MsgCategory.Data)
                    {
                        // This result is kept, not replaced with Pass, when a power-save phase is
                        // found below.
                        QidDataPackets.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                        QidDataPackets.UpdateTestDesc("Data Packets are sent after ID packet");
                    }

                    // The power save phase is looked up relative to idPhasePacket.index, so only a
                    // detach after the ID phase counts.
                    QIPhaseControl DetachPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_Save_Phase, idPhasePacket.index, 0);
                    if (DetachPhase != null)
                    {
                        // Only a FAIL_INCONCLUSIVE set by the data-packet check blocks PASS here.
                        if (QidDataPackets.TestResult != TestResult.FAIL_INCONCLUSIVE)
                        {
                            QidDataPackets.UpdateTestResult(TestResult.PASS);
                            QidDataPackets.UpdateTestDesc("No Data Packets are sent after ID Packet");
                        }
                        qITest.AddTest(QidDataPackets);



                        QIMsg CCPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(DetachPhase, MsgType.CC, 1);
                        // Searches the whole trace for the first valid ping after the CC packet
                        // ends.
                        QIMsg pingPacket = ObjComm.objhelper.GetValidNextPingWithQImsg(qIvalidationhelper.qIMsgs, CCPacket.dStopTime, 0, 0.07, 4);
                        if(pingPacket != null)
                        {
                            // T_nopower is in seconds. For example, a CC stop at 1.200 s and a
                            // ping start at 1.250 s give 0.050 s, which passes the 0.032 s limit.
                            dTnoPower = pingPacket.dStartTime - CCPacket.dStopTime;
                            if (dTnoPower >= 0.032)
                                QidTNoPower.UpdateTestResult(TestResult.PASS);
                            else
                                QidTNoPower.UpdateTestResult(TestResult.FAIL);

                            ModuleHelperTPR.Map_TestResult_Index_Timing(QidTNoPower, CCPacket.GlobalPktIndex, CCPacket.dStopTime, pingPacket.dStartTime);
                            // Stored in milliseconds, so the 0.050 s example becomes 50, keyed by
                            // the CC stop time as text.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_nopower_CC, CCPacket?.dStopTime.ToString(), (dTnoPower * 1000), Measurement_Unit.TIME_UNIT, Measurement_Unit_Prefix.MILLI));
                            QidTNoPower.UpdateTestDesc("Measured T_nopower is "+StaticHelpers.FormatTime(dTnoPower,Units.MILLI));
                            qITest.AddTest(QidTNoPower);
                        }
                        else
                        {
                            // Falls back to the firmware assertions of the first stored helper,
                            // the same helper ValidateTest passed in. The first assertion with
                            // PING_PHASE_TEST_PASS stands in as the ping start.
                            var _AssertPacket = qIvalidationhelpers[0].FWassersionMsgs.Find(x => x.testStatus == TestStatus.PING_PHASE_TEST_PASS);
                            if (_AssertPacket != null)
                            {
                                // Uses the same 0.032 s limit as the ping-packet path, for example
                                // assertion 1.240 s minus CC stop 1.200 s gives 0.040 s, a PASS.
                                double dNopower = _AssertPacket.dStartTime - CCPacket.dStopTime;
                                if (dNopower >= 0.032)
                                {
                                    QidTNoPower.UpdateTestResult(TestResult.PASS);
                                    QidTNoPower.UpdateTestDesc("Tnopower is > 32ms");
                                    qITest.AddTest(QidTNoPower);
                                }
                                else
                                {
                                    QidTNoPower.UpdateTestResult(TestResult.FAIL);
                                    QidTNoPower.UpdateTestDesc("Tnopower is < 32ms");
                                    qITest.AddTest(QidTNoPower);
                                }

                                // The measurement is recorded whether the fallback passes or
                                // fails.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_nopower_CC, CCPacket?.dStopTime.ToString(), (dNopower * 1000), Measurement_Unit.TIME_UNIT, Measurement_Unit_Prefix.MILLI));
                            }
                            else
                            {
                                QidTNoPower.UpdateTestResult(TestResult.FAIL);
                                QidTNoPower.UpdateTestDesc("BSUT could not enter into Ping Phase after stopping data packets from ID packet");
                                // This is the only AddTest call here that passes a second
                                // argument.
                                qITest.AddTest(QidTNoPower, true);
                            }
                        }
                        
                    }
                    else
                    {
                        // With no power save phase, only the data-packet sub-result is added, as
                        // inconclusive, and T_nopower is not reported.
                        QidDataPackets.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                        QidDataPackets.UpdateTestDesc("BSUT failed to detach after sending ID packet");
                        qITest.AddTest(QidDataPackets);
                    }

                }
                else
                {
                    // With no ID packet, only an inconclusive T_nopower result is added.
                    QidTNoPower.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                    QidTNoPower.UpdateTestDesc("Tester unable to send ID packet,Verify the setup and re run");
                    qITest.AddTest(QidTNoPower);
                }

                    
            }

            catch (Exception ex)
            {
                // Logs any exception with the test id. The method returns false, and any
                // sub-results already added are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.forced, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return bPassed;
        }

  

        /// <summary>
        /// Builds the wait condition for ExecuteTestcase: one expected Identification message, with
        /// its received and not-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> mselements = new List<StatusMessageElement>();
            StatusMessageElement mselement = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.ANY);
            mselement.strReceivedExpData = "Tester sent ID packet.";
            mselement.strNotreceivedExpData = "Tester yet to send ID packet!";
            mselements.Add(mselement);
            return new StatusMessage(mselements, 1);
        }

    }


}
