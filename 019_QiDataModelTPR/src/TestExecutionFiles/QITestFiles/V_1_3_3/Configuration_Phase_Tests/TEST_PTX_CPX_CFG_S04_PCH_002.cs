/*
 * Runs a Qi test where the tester, in power transfer, sends a Power Control Hold-off packet. It
 * then checks the captured messages for three things: the packet's value, whether the BSUT stopped
 * within 28 ms, and whether a Configuration packet was sent. ExecuteTestcase runs scripted step 11
 * with coil reset and detach prompts, waits for the status messages built by AddStatusMsgs, and
 * stores the captured messages as a QIvalidationhelper. ValidateTest hands the first stored helper
 * to ValidateSubTest, which adds up to three numbered subtests to the test result. ExecuteTestcase
 * must therefore run first, or ValidateTest finds no helper and reports Error.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S04_PCH_002:TCExecutionAbstract
    {
        /// <summary>
        /// No preparation runs before execution for this test.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Never blocks validation: the flag is set to true and returned unchanged.
        /// </summary>
        public override bool PreValidationCheck()
        {
            bool Isproceed = true;
            return Isproceed;
        }

        /*
       * Function:ExecuteTestcase
       * Description: This function will configure the coil in to Power transfer phase.
       *  
       */
        public override bool ExecuteTestcase()
        {
            bool returnvalue = false;

            // Opens the Config module service under this test's id. The matching Stop_Service
            // after the selection check runs in both branches, so the two calls stay paired.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)Modulecontrolid.Config);
            // Only a selected test drives the tester and adds a helper; otherwise execution just
            // opens and closes the service.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Scripted step 11 on the primary coil for the power transfer section under spec
                // version 1.3.3. The remaining arguments are fixed values passed through
                // unchanged.
                ObjComm.StartTestCase_V_1_3(11, CoilType.Primary, SectionID.Power_Transfer_Phase, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion._1_3_3);
                // The operator is asked to reset the coil and then to detach the BSUT, in that
                // order, before message capture is awaited.
                ObjComm.Pol_UserInteractions(TestAction.CoilReset, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.DetachBSUT, CoilType.Primary, true, true, false);
                // Waits, bounded by the one-minute timing parameter, for the two status elements
                // from AddStatusMsgs, against the current firmware message update count.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the messages captured so far with the default subtest and primary coil;
                // ValidateTest reads only the first entry of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.DefaultSubtest, CoilType.Primary));             

            }
              ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return returnvalue;
        }


        public override bool ValidateTest()
        {
            bool returnValue = false;
            // An empty helper list means nothing was captured, so no subtest runs and the test is
            // marked Error with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
              returnValue=  ValidateSubTest(testCase.TestResultObject,qIvalidationhelpers[0]);
                // Re-applies the result TestResultObject already holds after ValidateSubTest has
                // added its subtests to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
             
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }
            return returnValue;
        }


        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool returnValue = false;
            try
            {
                // Three numbered subtests cover the hold-off packet, T_terminate timing and the
                // Configuration packet. Each is added to qITest only when the branches below reach
                // it.
                QITestResult PCHtest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power control hold off packet", 1);
                QITestResult Ttermtest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult CFGtest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration packet", 3);
                // Held in seconds as a difference of packet timestamps; it is recorded multiplied
                // by 1000 with a milli prefix.
                double ttermvalue = 0;

                // Finds identification and configuration phases bounded by the given packet
                // markers and keeps the last match, or null when none match.
                QIPhaseControl ConfigPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, (int)ConfigPackets.PacketBeforeCFG_Zero, (int)MsgDetails_Variant2_Star126300.PCH_var2_start).LastOrDefault();
                if (ConfigPhase != null)
                {
                    // The stop time of this hold-off packet is the zero point for every
                    // T_terminate value measured below.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ConfigPhase, MsgType.Power_Control_Hold_off, (int)MsgDetails_Variant2_Star126300.PCH_var2_end);
                    if (Illegal_pkt != null)
                    {
                        // Checks the packet against the value of PCHpacketvalues._101mW and
                        // records the outcome in PCHtest.
                        ObjComm.objhelper.VerifyPowerControlHoldOffPacket(PCHtest, Illegal_pkt, (int)PCHpacketvalues._101mW);
                        qITest.AddTest(PCHtest, false);
                        // The first CoilVoltageCollapsed assertion in list order that starts after
                        // the hold-off packet counts as the BSUT response; collapses before it are
                        // ignored.
                        var BSutresponsepacket = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CoilVoltageCollapsed && x.dStartTime > Illegal_pkt.dStartTime);
                        if (BSutresponsepacket != null)
                        {
                            // Example: the packet stops at 1.500 s and the collapse starts at
                            // 1.520 s, giving 0.020 s. That is within the limit and is recorded as
                            // 20 ms.
                            ttermvalue = BSutresponsepacket.dStartTime - Illegal_pkt.dStopTime;
                            // 28e-3 is the 28 ms limit in seconds; a value exactly at the limit
                            // passes.
                            if (ttermvalue <= 28e-3)
                            {
                                Ttermtest.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(ttermvalue, Units.mS));
                                Ttermtest.UpdateTestResult(TestResult.PASS);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_terminate, BSutresponsepacket?.dStartTime.ToString(), ttermvalue * 1000, Measurement_Unit.Time, Measurement_Unit_Prefix.Milli));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Ttermtest, BSutresponsepacket.GlobalPktIndex, BSutresponsepacket.dStartTime, Illegal_pkt.dStopTime);
                                qITest.AddTest(Ttermtest, false);
                            }
                            else
                            {
                                // When the collapse marker comes late, the Rect_Host data from the
                                // packet's stop time is read to obtain a second measurement.
                                var avrgvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)Test_Table.Rect_Host, Illegal_pkt.dStopTime, .00001);
                                // The crossover time from the same table and start point becomes
                                // the alternative end time for T_terminate.
                                var Crossover = FWAppObj.FWHost.RTDataManager.GetpeaktoPeakCrossoverTime((int)Test_Table.Rect_Host, Illegal_pkt.dStopTime, .2, 1, false);
                                // Only a positive average leads to the crossover measurement. Zero
                                // or below takes the branch reported as the coil voltage having
                                // dropped before the packet, which passes with T_terminate set to
                                // 0.
                                if (avrgvalue > 0)
                                {
                                    ttermvalue = Crossover - Illegal_pkt.dStopTime;
                                    // The measurement is recorded before the pass/fail decision,
                                    // so it is kept on failure too. Its timestamp string is the
                                    // packet stop time, not a response start.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_terminate, Illegal_pkt?.dStopTime.ToString(), ttermvalue * 1000, Measurement_Unit.Time, Measurement_Unit_Prefix.Milli));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Ttermtest, BSutresponsepacket.GlobalPktIndex, Crossover, Illegal_pkt.dStopTime);
                                    // Example: a crossover at 1.535 s after a stop at 1.500 s
                                    // gives 0.035 s, over 28 ms, so the subtest fails.
                                    if (ttermvalue > 28e-3)
                                    {
                                        Ttermtest.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(ttermvalue, Units.mS));
                                        Ttermtest.UpdateTestResult(TestResult.FAIL);
                                        qITest.AddTest(Ttermtest, false);
                                    }
                                    else
                                    {
                                        Ttermtest.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(ttermvalue, Units.mS));
                                        Ttermtest.UpdateTestResult(TestResult.PASS);
                                        qITest.AddTest(Ttermtest, false);
                                    }
                                }
                                else
                                {
                                    ttermvalue = 0;
                                    Ttermtest.UpdateTestDesc("Coil Voltage dropped < 200mV before transmitting illegal packet");
                                    Ttermtest.UpdateTestResult(TestResult.PASS);
                                    qITest.AddTest(Ttermtest, false);
                                }
                            }
                        }
                        else

                        {
                            //Expected to exit entire PTX, so wait for start of next config phase adn check for errors
                            var Nextcompletephase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_Transmit, ConfigPhase.index, 1, MsgType.NONE);
                            // With no following phase the error packet is never looked up,
                            // bsutresponse stays null, and control reaches the FAIL branch below.
                            var bsutresponse = Nextcompletephase != null ? ObjComm.objhelper.GetExpectedPacketfromPhase(Nextcompletephase, MsgType.ERROR_NoPrintingCPX, 1) : null;
                            if (bsutresponse != null)
                            {
                                // Here the first error packet of the following power transmit
                                // phase serves as the response. The same 28 ms limit and Rect_Host
                                // fallback apply as in the collapse branch.
                                ttermvalue = bsutresponse.dStartTime - Illegal_pkt.dStopTime;
                                if (ttermvalue <= 28e-3)
                                {
                                    Ttermtest.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(ttermvalue, Units.mS));
                                    Ttermtest.UpdateTestResult(TestResult.PASS);
                                    // Stored in milliseconds with the error packet's start time as
                                    // the timestamp string.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_terminate, bsutresponse?.dStartTime.ToString(), ttermvalue * 1000, Measurement_Unit.Time, Measurement_Unit_Prefix.Milli));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Ttermtest, bsutresponse.GlobalPktIndex, bsutresponse.dStartTime, Illegal_pkt.dStopTime);
                                    qITest.AddTest(Ttermtest, false);
                                }
                                else
                                {
                                    var avrgvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)Test_Table.Rect_Host, Illegal_pkt.dStopTime, .00001);
                                    var Crossover = FWAppObj.FWHost.RTDataManager.GetpeaktoPeakCrossoverTime((int)Test_Table.Rect_Host, Illegal_pkt.dStopTime, .2, 1, false);
                                    if (avrgvalue > 0)
                                    {
                                        ttermvalue = Crossover - Illegal_pkt.dStopTime;
                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_terminate, Illegal_pkt?.dStopTime.ToString(), ttermvalue * 1000, Measurement_Unit.Time, Measurement_Unit_Prefix.Milli));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Ttermtest, bsutresponse.GlobalPktIndex, Crossover, Illegal_pkt.dStopTime);
                                        if (ttermvalue > 28e-3)
                                        {
                                            Ttermtest.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(ttermvalue, Units.mS));
                                            Ttermtest.UpdateTestResult(TestResult.FAIL);
                                            qITest.AddTest(Ttermtest, false);
                                        }
                                        else
                                        {
                                            Ttermtest.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(ttermvalue, Units.mS));
                                            Ttermtest.UpdateTestResult(TestResult.PASS);
                                            qITest.AddTest(Ttermtest, false);
                                        }
                                    }
                                    else
                                    {
                                        ttermvalue = 0;
                                        Ttermtest.UpdateTestDesc("Coil Voltage dropped < 200mV before transmitting illegal packet");
                                        Ttermtest.UpdateTestResult(TestResult.PASS);
                                        qITest.AddTest(Ttermtest, false);
                                    }
                                }
                            }
                            else
                            {
                                // Neither a collapse nor an error packet in a following phase was found, so
                                // termination within 28 ms is not shown and the subtest fails.
                                Ttermtest.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Ttermtest.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(Ttermtest, false);
                            }
                        }


                    }
                    else
                    {
                        // The phase exists but holds no hold-off packet, so PCHtest alone is
                        // reported as Error. The Configuration check below still runs.
                        PCHtest.UpdateTestResult(TestResult.Error);
                        PCHtest.UpdateTestDesc("Tester unable to send Power Control Hold-off packet");
                        qITest.AddTest(PCHtest, false);
                    }

                    //test to validate CFG message
                    var Configpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ConfigPhase, MsgType.Configuration, (int)MsgDetails_Variant2_Star126300.CFG_var2_start);
                    // The Configuration packet is looked up in the same phase whatever the
                    // hold-off outcome, and CFGtest is added in both branches.
                    if (Configpkt != null)
                    {
                        // PASS is set before the packet is checked against Cfgpacketvalues._1Byte
                        // and its timing is mapped.
                        CFGtest.UpdateTestDesc("Tester sent Configuration packet");
                        CFGtest.UpdateTestResult(TestResult.PASS);
                        ObjComm.objhelper.VerifyConfigurationPacket(CFGtest, Configpkt, (int)Cfgpacketvalues._1Byte);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(CFGtest, Configpkt.GlobalPktIndex, Configpkt.dStartTime, Configpkt.dStopTime);

                    }
                    else
                    {
                        CFGtest.UpdateTestResult(TestResult.FAIL);
                        CFGtest.UpdateTestDesc("BSUT detached after sending PCH data packet with high value");
                    }
                    qITest.AddTest(CFGtest, false);
                }
                else
                {
                    // Without a matching configuration phase nothing else can be judged, so only
                    // PCHtest is added, as Error.
                    PCHtest.UpdateTestDesc("Tester unable to send Power Control Hold-off packet");
                    PCHtest.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(PCHtest, false);
                }
               

              
            }
            catch (Exception ex)
            {
                // Any exception is logged and the whole test is marked Error with a re-run hint;
                // subtests added before the throw stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMessage, testCase.TestId + " --> ValidateTest()" + ex);
                qITest.UpdateTestResult(TestResult.Error);
                qITest.UpdateTestDesc("Could not validate captured messages, verify setup and re-run");
            }
            return returnValue;
        }

        /// <summary>
        /// Builds the two ordered prompts that waitforvalidMsgs watches: first entry into
        /// Configuration, then the hold-off packet. Each has operator text for the received and
        /// not-received cases, and the count passed is the list size, two.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MsgsLst = new List<StatusMessageElement>();
            StatusMessageElement Configphase = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.Start, null)
            {
                strReceivedExpData = "Tester entered configuration phase with BSUT.",
                strNotreceivedExpData = "Tester yet to enter Configuration with BSUT, please adjust the coil!"
            };
            MsgsLst.Add(Configphase);
            StatusMessageElement ochPkt = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 2, MsgDecodedEnum.Start, null)
            {
                strReceivedExpData = "Tester sent PCH data packet.",
                strNotreceivedExpData = "Tester yet to send PCH packet, please adjust the coil!"
            };
            MsgsLst.Add(ochPkt);
            return new StatusMessage(MsgsLst, MsgsLst.Count);
        }
    }
}
