/*
 * Tests how the device under test behaves when the tester keeps sending data packets after its
 * configuration packet, using test case 7 in Section7 with the large coil. ExecuteTestcase first
 * registers a looped custom packet on the tester API. It then starts the test case, runs the coil
 * place and remove steps, waits for an End_Power_Transfer packet and stores the trace in a helper.
 * ValidateSubTest finds the power transfer phase keyed on a Configuration message and the power
 * save phase after it. It checks that the last packet before the CC packet started 2.5 to 3.5 s
 * after the configuration packet ended. It then measures T_nopower from CC stop to the next ping,
 * or to a firmware assertion when no ping is found.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    internal class TEST_PTX_CPX_PNG_SXF_RST_002 : TCExecutionAbstract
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

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> EPT = new List<byte>();
                // The decoded bytes for ID_PACKET_MANDATORY are stored in EPT.
                EPT = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ID_PACKET_MANDATORY);

                //Send data packets after sending epttimeout
                List<QiPacket> customPackets = new List<QiPacket>();
                QiPacket customPacket1 = new QiPacket((double)2.8, 0x00, 0x00, 0x00, false, false);
                customPackets.Add(customPacket1);
                // The packet loop is registered before StartTestCase_V_1_3, so it is set up before
                // the test case begins.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.SENDSINGLEBITMODE, customPackets);

                // Unlike the other ping tests, this call passes two extra false arguments.
                ObjComm.StartTestCase_V_1_3(7, CoilType.LargeCoil, SectionID.Section7, false, false);
                ObjComm.Pol_UserInteractions(TestAction.PlaceLargeCoil, CoilType.LargeCoil);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.LargeCoil);
                // Waits for the End_Power_Transfer element from AddStatusMsgs before snapshotting
                // the messages.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Required, CoilType.LargeCoil));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());

            return bPassed;
        }

        public override bool ValidateTest()
        {
            bool bPassed = false;

            // An empty helper list means no capture took place, so the whole case is marked
            // inconclusive.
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
                // Here T_nopower is sub-result 1 and the data-packet window is sub-result 2, the
                // reverse of RST_001.
                QITestResult QidTNoPower = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_nopower", 1);
                QITestResult QidDataPackets = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify not to send data packets after CFG packet (3000 ± 500)ms", 2);
                double dTnoPower = 0;

                // The extra MsgType.Configuration argument selects a power transfer phase in terms
                // of the configuration packet.
                QIPhaseControl cfgPhasePacket = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Configuration);

                if (cfgPhasePacket != null)
                {
                   
                    QIMsg CFGPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(cfgPhasePacket, MsgType.Configuration, 1);
                    if (CFGPacket != null)
                    {
                        // The power save phase is looked up relative to the configuration phase's
                        // index.
                        QIPhaseControl detachPhasePacket = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_Save_Phase, cfgPhasePacket.index, 0);
                        if (detachPhasePacket != null)
                        {
                            QIMsg CCPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(detachPhasePacket, MsgType.CC, 1);

                            // A missing CC packet also yields a null PrevPkt. That takes the early
                            // return below, which keeps the later CCPacket.dStopTime reads from
                            // being reached with no CC packet.
                            QIMsg PrevPkt = CCPacket != null ? ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, CCPacket) : null;
                            if (PrevPkt == null)
                            {
                                QidDataPackets.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                                QidDataPackets.UpdateTestDesc("Tester data packets not found before the CC packet, Verify the setup and rerun");
                                qITest.AddTest(QidDataPackets);
                                // Returns before T_nopower is measured, so only the inconclusive
                                // data-packet result is reported.
                                return bPassed;
                            }

                            // Both bounds are exclusive, in seconds after the configuration
                            // packet's stop time. For example, with CFG stop at 1.000 s, a last
                            // packet at 4.100 s lies inside (3.5, 4.5) and passes, while one at
                            // 4.600 s fails.
                            if (PrevPkt.dStartTime < (CFGPacket.dStopTime + 3.5) && PrevPkt.dStartTime > (CFGPacket.dStopTime + 2.5))
                                QidDataPackets.UpdateTestResult(TestResult.PASS);
                            else
                                QidDataPackets.UpdateTestResult(TestResult.FAIL);

                            QidDataPackets.UpdateTestDesc("Tester stopped sending data packets from " + StaticHelpers.FormatTime(PrevPkt.dStartTime,Units.MILLI) + " Limits[ "+ StaticHelpers.FormatTime(CFGPacket.dStopTime + 2.5, Units.MILLI)+ "~"+StaticHelpers.FormatTime(CFGPacket.dStopTime + 3.5, Units.MILLI)+" ]");


                            // Searches the whole trace for the first valid ping after the CC
                            // packet ends.
                            QIMsg pingPacket = ObjComm.objhelper.GetValidNextPingWithQImsg(qIvalidationhelper.qIMsgs, CCPacket.dStopTime, 0, 0.07,4);
                            if (pingPacket != null)
                            {
                                // A CC stop at 5.000 s and a ping at 5.045 s give 0.045 s, which
                                // meets the 0.032 s limit and is stored as 45 ms.
                                dTnoPower = pingPacket.dStartTime - CCPacket.dStopTime;
                                if (dTnoPower >= 0.032)
                                    QidTNoPower.UpdateTestResult(TestResult.PASS);
                                else
                                    QidTNoPower.UpdateTestResult(TestResult.FAIL);

                                ModuleHelperTPR.Map_TestResult_Index_Timing(QidTNoPower, CCPacket.GlobalPktIndex,CCPacket.dStopTime,pingPacket.dStartTime);
                                QidTNoPower.UpdateTestDesc("Measured T_nopower is "+StaticHelpers.FormatTime(dTnoPower,Units.MILLI));
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_nopower_CC, CCPacket?.dStopTime.ToString(), (dTnoPower * 1000), Measurement_Unit.TIME_UNIT, Measurement_Unit_Prefix.MILLI));
                            }
                            else
                            {
                                // Falls back to the first firmware assertion with
                                // PING_PHASE_TEST_PASS in the first stored helper, and uses its
                                // start time as the ping time.
                                var _AssertPacket = qIvalidationhelpers[0].FWassersionMsgs.Find(x => x.testStatus == TestStatus.PING_PHASE_TEST_PASS);
                                if (_AssertPacket != null)
                                {
                                    double  dNopower = _AssertPacket.dStartTime - CCPacket.dStopTime;
                                    if (dNopower >= 0.032)
                                    {
                                        QidTNoPower.UpdateTestResult(TestResult.PASS);
                                        QidTNoPower.UpdateTestDesc("Tnopower is > 32ms");

                                    }
                                    else
                                    {
                                        QidTNoPower.UpdateTestResult(TestResult.FAIL);
                                        QidTNoPower.UpdateTestDesc("Tnopower is < 32ms");
                                    }

                                    // The fallback value is recorded in milliseconds whether it
                                    // passes or fails.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_nopower_CC, CCPacket?.dStopTime.ToString(), (dNopower * 1000), Measurement_Unit.TIME_UNIT, Measurement_Unit_Prefix.MILLI));

                                }
                                else
                                {
                                    // With neither a ping nor an assertion, T_nopower fails and no
                                    // measurement is stored.
                                    QidTNoPower.UpdateTestDesc("BSUT could not enter Ping phase after tester stops sending data packet");
                                    QidTNoPower.UpdateTestResult(TestResult.FAIL);
                                }

                            }

                            // Both sub-results are added here, together, for every path that
                            // reaches this point, with T_nopower added first.
                            qITest.AddTest(QidTNoPower);
                            qITest.AddTest(QidDataPackets);
                        }
                        else
                        {

                            // Without a power save phase after configuration, only an inconclusive
                            // data-packet result is added.
                            QidDataPackets.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                            QidDataPackets.UpdateTestDesc("BSUT failed to detach, Verify the setup and re run");
                            qITest.AddTest(QidDataPackets);

                        }



                    }
                    else
                    {
                        // A configuration phase without a Configuration packet is reported on the
                        // T_nopower sub-result as inconclusive.
                        QidTNoPower.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                        QidTNoPower.UpdateTestDesc("Tester unable to send configuration packet, Verify the setup and rerun");
                        qITest.AddTest(QidTNoPower);
                    }


                }
                else
                {
                    QidTNoPower.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                    QidTNoPower.UpdateTestDesc("BSUT couldnot enter into configuration phase,Verify the setup and rerun");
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
        /// Builds the wait condition for ExecuteTestcase: one expected End_Power_Transfer message,
        /// with its received and not-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> mselements = new List<StatusMessageElement>();
            StatusMessageElement mselement = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.ANY);
            mselement.strReceivedExpData = "Tester sent EPT packet.";
            mselement.strNotreceivedExpData = "Tester yet to send EPT packet!";
            mselements.Add(mselement);
            return new StatusMessage(mselements, 1);


        }

    }

}
