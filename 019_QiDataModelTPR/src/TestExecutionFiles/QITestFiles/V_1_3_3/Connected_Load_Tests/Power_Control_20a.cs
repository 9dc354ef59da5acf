/*
 * Drives one connected-load power-control test against a tester and then grades what was captured.
 * ExecuteTestcase starts the service and, if the test is selected, runs a session and waits for
 * messages, using the status message built by AddStatusMsgs. It stores the captured messages in
 * qIvalidationhelpers. ValidateTest must run afterwards: it hands the first helper to
 * ValidateSubTest. ValidateSubTest finds the power-transfer phase holding a Control Error +60
 * packet and checks the rectified voltage. It then checks the preceding ping and selection phases
 * and samples the rectified voltage around the +60 packet to grade five voltage limits. All
 * results are added as sub-results of testCase.TestResultObject.
 */
using AppFrameWork;
using PelvoTec;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataModelTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    /// <summary>
    /// Test case whose results depend on ExecuteTestcase filling qIvalidationhelpers before
    /// ValidateTest reads them.
    /// </summary>
    class Power_Control_20a : TCExecutionAbstract
    {
        /// <summary>
        /// Brackets the capture between Start_Service and Stop_Service. Stop_Service runs whether
        /// or not the sub-test was selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null,false,223);

            //Sub Test 1. Establish Communication with Rectified Voltage Vr = 7 V
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the version 1.3 test session for the connected section with the primary
                // coil. The session is followed by user prompts to start the secondary coil and
                // stop the primary coil.
                ObjComm.StartTestCase_V_1_3(2, CoilType.PRIMARY_COIL, SectionID.CONNECTED_SECTION, false, true, null, false, -1, true, 0, false, false);
                ObjComm.Pol_UserInteractions(TestAction.START, CoilType.SECONDARY_COIL, true, true);
                ObjComm.Pol_UserInteractions(TestAction.STOP, CoilType.PRIMARY_COIL, true, true);
                // Blocks until the expected messages arrive, reporting progress through the status
                // message from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the messages received so far. ValidateTest only ever reads the first
                // helper in this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null,false);
            return retVal;
        }

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Turns the captured data into results. When nothing was captured, for example because the
        /// sub-test was not selected, the test is marked INCOMPLETE instead.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the test's own current result after ValidateSubTest has attached its
                // sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);

            }
            return retVal;
        }

        /// <summary>
        /// Builds every sub-result from one captured message set. Each later stage only runs if the
        /// earlier lookups succeed, so a missing phase leaves the later sub-results out of testobj.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj,QIvalidationhelper QipktData)
        {
            bool retVal = false;
            try
            {
                //Sub Test 1. Establish Communication with Rectified Voltage Vr = 7 V
                QITestResult communicationsubtest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish communication with BSUT to a rectified voltage Vr=7V.", 1);
                // Twelve sub-results, including the one above, are created up front with sequence
                // numbers 1 to 12. Only those reached by the branches below are attached.
                QITestResult SigStrengthpkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Signal strength packet", 2);
                QITestResult IdPKT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Identification packet", 3);
                QITestResult PwrctrlhldPKT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power control hold off Packet", 4);
                QITestResult ConfigPKT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 5);

                QITestResult tStart = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Tstart = 15ms", 6);
                QITestResult measurementobjtest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage V1", 7);
                QITestResult measurementobjtest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage V2", 8);
                QITestResult measurementobjtest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage V3", 9);
                QITestResult measurementobjtest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage Vmin", 10);
                QITestResult measurementobjtest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage Vmax", 11);
                QITestResult CE60Valtest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CE +60 packet", 12);

                // These stay null when the identification and configuration phase check fails.
                // They are only read inside that branch.
                QIMsg Sigstrength_QIPkt = null;
                QIMsg IdPkt = null;
                QIMsg ConfigPkt = null;
                QIMsg PwrCtrlHmsg = null;

                // Looks up the power-transfer phase that contains a Control Error packet whose
                // axis3 value is 60. Without it, nothing else can be checked, and only the CE +60
                // result is reported, as INCOMPLETE.
                var selectedpacket = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(QipktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Control_Error, 60, MsgDecodedEnum.ControlError_axis3);
                if (selectedpacket != null)
                {
                    //Sub Test 1. Establish Communication with Rectified Voltage Vr = 7 V
                    ObjComm.objhelper.validateVR(communicationsubtest, (selectedpacket.qIMsgs), 7, 2, false);
                    // On failure, only the communication result is attached, and the ping,
                    // identification and voltage checks are skipped.
                    if (communicationsubtest.TestResult == TestResult.PASS)
                    {
                        testobj.AddTest(communicationsubtest);
                        // The ping phase is searched backwards from the selected phase's index.
                        // The selection phase is then searched forward from the ping phase's
                        // index.
                        var Pingphase = ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.POLLING_DETECT, selectedpacket.index);
                        //Validate Signal Strength Packet
                        Sigstrength_QIPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Pingphase, MsgType.Signal_Strength);
                        if (Sigstrength_QIPkt != null)
                        {
                            SigStrengthpkt.UpdateTestResult(TestResult.PASS);
                            // Ties the signal strength result to the packet's global index and
                            // stop time, used as both start and end.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(SigStrengthpkt, Sigstrength_QIPkt.GlobalPktIndex, Sigstrength_QIPkt.dStopTime, Sigstrength_QIPkt.dStopTime);
                        }
                        else
                        {
                            SigStrengthpkt.UpdateTestResult(TestResult.INCOMPLETE);
                            SigStrengthpkt.UpdateTestDesc($"Tester Could not sent Signal Strength message, verify setup and re-run.", -1);
                        }
                        testobj.AddTest(SigStrengthpkt);
                        //Identification and configuration phase
                        List<MsgType> IdConfigPktlist = new List<MsgType>() { MsgType.Identification, MsgType.PP, MsgType.Configuration};
                        var IdConfig = ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.Selection_Phase, Pingphase.index,0,MsgType.Unknown);
                        // Validates the selection phase against the identification, PP and
                        // configuration packet list with a 15 ms Tstart, as the tStart result's
                        // title states. Only when this returns true are the three packet results
                        // attached. tStart itself is attached either way.
                        if (ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(tStart, IdConfig, IdConfigPktlist,15,false))
                        {
                            //Validate Identification Packet
                            IdPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(IdConfig, MsgType.Identification);
                            //Pwr Ctrl Hmsg Pkt
                            PwrCtrlHmsg = ObjComm.objhelper.GetExpectedPacketfromPhase(IdConfig, MsgType.PP);
                            //Config Pkt
                            ConfigPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(IdConfig, MsgType.Configuration);
                            //Verify Idtentification Packet
                            ObjComm.objhelper.VerifyIdentificationPacket(IdPKT, IdPkt, 0, -1, -1, 0);
                            ObjComm.objhelper.VerifyConfigurationPacket(ConfigPKT, ConfigPkt, 1, -1, -1, -1, -1,-1,-1,-1);
                            ObjComm.objhelper.VerifyPowerControlHoldOffPacket(PwrctrlhldPKT, PwrCtrlHmsg, 50);
                            testobj.AddTest(IdPKT);
                            testobj.AddTest(PwrctrlhldPKT);
                            testobj.AddTest(ConfigPKT);
                        }
                        testobj.AddTest(tStart);
                        //Send one control error packet with the value of +60
                        QIMsg nextCE00Pkt = null, CE60Pkt = null;
                        // Scans the selected phase for the first Control Error +60 packet that is
                        // bracketed by Control Error packets of value 0 on both sides.
                        for (int i = 0; i < selectedpacket.qIMsgs.Count; i++)
                        {
                            if (selectedpacket.qIMsgs[i].msgType == MsgType.Control_Error)
                            {
                                var Expectedvalue = ObjComm.objhelper.GetQIdecodedElement(selectedpacket.qIMsgs[i].iMsgElements, MsgDecodedEnum.ControlError_axis3);
                                // The null-conditional makes a packet without an axis3 element
                                // compare as not equal to 60, so it is skipped.
                                if (Expectedvalue?.ParamValue == 60)
                                {
                                    var PrevCE00Pkt = ObjComm.objhelper.GetPrevQImessage(selectedpacket.qIMsgs, false, MsgType.Control_Error, MsgCategory.SIMULTANEOUS, 0, selectedpacket.qIMsgs[i].iMsgInd);
                                    var immediateMsg = ObjComm.objhelper.GetImmediateQImsg(selectedpacket.qIMsgs, selectedpacket.qIMsgs[i], false, MsgDecodedEnum.ProtocolType);
                                    // A +60 packet whose immediate message is EPP, EPPSS or
                                    // EXTIDENT is skipped.
                                    if (!(immediateMsg != null && (immediateMsg.msgType == MsgType.EPP || immediateMsg.msgType == MsgType.EPPSS || immediateMsg.msgType == MsgType.EXTIDENT)))
                                        
                                    { 
                                        // The forward search starts at the following message's
                                        // index. A +60 packet that is the last message in the
                                        // phase therefore can never qualify.
                                        if (i + 1 < selectedpacket.qIMsgs.Count)
                                        {
                                            nextCE00Pkt = ObjComm.objhelper.GetNextQImessage(selectedpacket.qIMsgs, false, MsgType.Control_Error, MsgCategory.SIMULTANEOUS, 0, selectedpacket.qIMsgs[i + 1].iMsgInd);
                                            if (PrevCE00Pkt != null && nextCE00Pkt != null)
                                            {
                                                // Both neighbours must carry value 0. The break
                                                // keeps the first packet that meets this, ignoring
                                                // later ones.
                                                if (ObjComm.objhelper.VerifyControlErrorExpectedValue(PrevCE00Pkt,0) && ObjComm.objhelper.VerifyControlErrorExpectedValue(nextCE00Pkt, 0))
                                                {
                                                    CE60Pkt = selectedpacket.qIMsgs[i];
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (CE60Pkt != null)
                        {
                            // All sampling times are offsets from the +60 packet's stop time. The
                            // descriptions below report these times in seconds.
                            double actvalue = 0, disvalue = 0, maxvalue = CE60Pkt.dStopTime, minvalue = CE60Pkt.dStopTime;
                            // Single readings V1, V2 and V3 are taken 0.044, 0.074 and 0.104 after
                            // the stop time.
                            double actvalue1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, CE60Pkt.dStopTime + 0.044, 0.002, "");
                            double disvalue1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, CE60Pkt.dStopTime + 0.074, 0.002, "");
                            double disvalue2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, CE60Pkt.dStopTime + 0.104, 0.002, "");

                            // A second overload scans a 0.032 span starting at +0.044. Its
                            // actvalue and disvalue outputs are graded as Vmin and Vmax.
                            FWAppObj.FWHost.RTDataManager.GetAverageValue(2, CE60Pkt.dStopTime + 0.044, 0.032, out actvalue, out disvalue, out maxvalue, out minvalue, 10);
                            // Values are rounded to two decimals before any limit check, so a
                            // reading of 7.144 becomes 7.14 and passes the V1 upper limit.
                            actvalue1 = Math.Round(actvalue1, 2, MidpointRounding.AwayFromZero);
                            disvalue1 = Math.Round(disvalue1, 2, MidpointRounding.AwayFromZero);
                            disvalue2 = Math.Round(disvalue2, 2, MidpointRounding.AwayFromZero);
                            // The V3 window is V2 plus or minus 2 percent. For example, V2 = 8.00
                            // gives limits 7.84 to 8.16.
                            double disval2LL = Math.Round(disvalue1 - (disvalue1 * 0.02), 2, MidpointRounding.AwayFromZero);
                            double disval2Lu = Math.Round(disvalue1 + (disvalue1 * 0.02), 2, MidpointRounding.AwayFromZero);

                            actvalue = Math.Round(actvalue, 2, MidpointRounding.AwayFromZero);
                            disvalue = Math.Round(disvalue, 2, MidpointRounding.AwayFromZero);
                            // The Vmin lower limit is 98 percent of V1. For example, V1 = 7.00
                            // gives 6.86.
                            double vminLl = Math.Round(actvalue1 - (actvalue1 * 0.02), 2, MidpointRounding.AwayFromZero);
                            // The Vmax upper limit is V2 plus a quarter of the rise from V1 to V2.
                            // For example, V1 = 7.00 and V2 = 8.00 give 8.00 + 0.25 = 8.25.
                            double vmaxLu = Math.Round(disvalue1 + ((disvalue1 - actvalue1) / 4), 2, MidpointRounding.AwayFromZero);

                            // The CE +60 result passes as soon as a qualifying packet is found,
                            // before any voltage is graded.
                            CE60Valtest.UpdateTestResult(TestResult.PASS);
                            CE60Valtest.UpdateTestDesc("TPR sent ten CE/0 data packets, one CE/+60 data packet, and ten CE/0 data packets", -1);
                            testobj.AddTest(CE60Valtest);
                            // The V1 limits are 7 V plus or minus 2 percent: 7 × 0.98 = 6.86 and 7
                            // × 1.02 = 7.14.
                            if (actvalue1 < 6.86 || actvalue1 > 7.14)
                                measurementobjtest1.UpdateTestResult(TestResult.FAIL);
                            else
                                measurementobjtest1.UpdateTestResult(TestResult.PASS);
                            // V2 uses a fixed window from 7.2 V to 9.0 V.
                            if (disvalue1 < 7.2 || disvalue1 > 9)
                                measurementobjtest2.UpdateTestResult(TestResult.FAIL);
                            else
                                measurementobjtest2.UpdateTestResult(TestResult.PASS);
                            // V3 must stay within 2 percent of V2, using the rounded limits
                            // computed above.
                            if (disvalue2 < disval2LL || disvalue2 > disval2Lu)
                                measurementobjtest3.UpdateTestResult(TestResult.FAIL);
                            else
                                measurementobjtest3.UpdateTestResult(TestResult.PASS);
                            // Vmin must lie between 98 percent of V1 and V2.
                            if (actvalue < vminLl || actvalue > disvalue1)
                                measurementobjtest4.UpdateTestResult(TestResult.FAIL);
                            else
                                measurementobjtest4.UpdateTestResult(TestResult.PASS);
                            // Vmax must lie between V2 and the quarter-rise limit, so a Vmax below
                            // V2 also fails.
                            if (disvalue < disvalue1 || disvalue > vmaxLu)
                                measurementobjtest5.UpdateTestResult(TestResult.FAIL);
                            else
                                measurementobjtest5.UpdateTestResult(TestResult.PASS);

                            // Records each voltage with its sampling time as text. The two scanned
                            // values, Vmin and Vmax, are stamped with the scan start at +0.044.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.GLOBALTIMINGDATA_200,(CE60Pkt.dStopTime + 0.044).ToString(),
                                actvalue1, Measurement_Unit.Voltage, Measurement_Unit_Prefix.None));
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.GLOBALTIMINGDATA_201, (CE60Pkt.dStopTime + 0.074).ToString(),
                                disvalue1, Measurement_Unit.Voltage, Measurement_Unit_Prefix.None));
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.GLOBALTIMINGDATA_202, (CE60Pkt.dStopTime + 0.104).ToString(),
                                disvalue2, Measurement_Unit.Voltage, Measurement_Unit_Prefix.None));
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.GLOBALTIMINGDATA_203, (CE60Pkt.dStopTime + 0.044).ToString(),
                                 actvalue, Measurement_Unit.Voltage, Measurement_Unit_Prefix.None));
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.GLOBALTIMINGDATA_204, (CE60Pkt.dStopTime + 0.044).ToString(),
                                 disvalue, Measurement_Unit.Voltage, Measurement_Unit_Prefix.None));

                            measurementobjtest1.UpdateTestDesc($"Measured Rectified Voltage V1 is {actvalue1}V at {(CE60Pkt.dStopTime + 0.044).ToString("##.####")}S, Limits: [6.86V ~ 7.14V]", -1);
                            measurementobjtest2.UpdateTestDesc($"Measured Rectified Voltage V2 is {disvalue1}V at {(CE60Pkt.dStopTime + 0.074).ToString("##.####")}S, Limits: [7.2V ~ 9.0V] ", -1);
                            measurementobjtest3.UpdateTestDesc($"Measured Rectified Voltage V3 is {disvalue2}V at {(CE60Pkt.dStopTime + 0.104).ToString("##.####")}S, Limits: [{disval2LL}V ~ {disval2Lu}V]", -1);
                            measurementobjtest4.UpdateTestDesc($"Measured Rectified Voltage Vmin is {actvalue}V at {maxvalue.ToString("##.####")}S, Limits: [{vminLl}V ~ {disvalue1}V]", -1);
                            measurementobjtest5.UpdateTestDesc($"Measured Rectified Voltage Vmax is {disvalue}V at {minvalue.ToString("##.####")}S , Limits: [{disvalue1}V ~ {vmaxLu}V]", -1);
                            // Links each voltage result to the +60 packet's global index so it can
                            // be located in the packet trace.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(measurementobjtest1, CE60Pkt.GlobalPktIndex, (CE60Pkt.dStopTime + 0.044), (CE60Pkt.dStopTime + 0.044));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(measurementobjtest2, CE60Pkt.GlobalPktIndex, (CE60Pkt.dStopTime + 0.074), (CE60Pkt.dStopTime + 0.074));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(measurementobjtest3, CE60Pkt.GlobalPktIndex, (CE60Pkt.dStopTime + 0.104), (CE60Pkt.dStopTime + 0.104));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(measurementobjtest4, CE60Pkt.GlobalPktIndex, (maxvalue), (maxvalue));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(measurementobjtest5, CE60Pkt.GlobalPktIndex, (minvalue), (minvalue));
                            testobj.AddTest(measurementobjtest1);
                            testobj.AddTest(measurementobjtest2);
                            testobj.AddTest(measurementobjtest3);
                            testobj.AddTest(measurementobjtest4);
                            testobj.AddTest(measurementobjtest5);



                        }
                        else
                        {
                            // Without a bracketed +60 packet, none of the five voltage results are
                            // attached.
                            CE60Valtest.UpdateTestResult(TestResult.INCOMPLETE);
                            CE60Valtest.UpdateTestDesc("TPR failed to send ten CE/0 data packets, one CE/+60 data packet, and ten CE/0 data packets", -1);
                            testobj.AddTest(CE60Valtest);
                        }
                    }
                    else
                        testobj.AddTest(communicationsubtest);
                }
                else
                {
                    CE60Valtest.UpdateTestResult(TestResult.INCOMPLETE);
                    CE60Valtest.UpdateTestDesc($"Tester could not sent CE +60 packet, Verify setup and re-run again.", -1);
                    testobj.AddTest(CE60Valtest);
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id. Sub-results attached before the throw
                // remain in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + ex?.ToString());
            }

            return retVal;
        }

        /// <summary>
        /// Builds the progress message used while ExecuteTestcase waits. It has a single element
        /// that watches for Control Error packets and supplies the texts shown when the power
        /// transfer phase has or has not been reached.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> DCpingstatusmsgs = new List<StatusMessageElement>();
            StatusMessageElement ssmsg = new StatusMessageElement(MsgType.Control_Error, false, 3, MsgDecodedEnum.ProtocolType)
            {
                strReceivedExpData = "Tester entered Power Transfer Phase",
                strNotreceivedExpData = "Tester yet to enter Power Transfer Phase, please adjust the coil !"
            };
            DCpingstatusmsgs.Add(ssmsg);



            StatusMessage StsMsg = new StatusMessage(DCpingstatusmsgs, 4);
            return StsMsg;
        }
    }
}
