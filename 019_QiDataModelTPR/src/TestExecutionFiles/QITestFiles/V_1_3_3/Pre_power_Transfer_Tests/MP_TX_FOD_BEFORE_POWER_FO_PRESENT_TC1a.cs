/*
 * Runs the same FOD-before-power test as TC1, but on the MP1B coil with the FOD test flag off and
 * extra power and load configuration. ExecuteTestcase applies SRQ settings, a potential power
 * value, multi-range received-power offsets and a full-load resistance, then waits for messages
 * and stores the capture in the shared qIvalidationhelpers list. SRQ settings are switched off
 * again after the service stops. ValidateTest grades the first capture through ValidateSubTest,
 * which uses the same FOD value, response and power-removal checks as TC1. The negotiation phase
 * is found by the hold-off packet it contains, not by taking the last one.
 */
using System;
using AppFrameWork;
using System.Windows.Forms;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Pre_power_Transfer_Tests
{
    public class MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC1a : TCExecutionAbstract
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
            bool retStatus = false;
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Unlike TC1, the service starts and stops only inside the selection check, so an
                // unselected test case makes no tester calls at all.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

                // FOD test flag off for this variant; TC1 sets it on.
                LordeLix.QIHelper.IsFODTestEnabled = false;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);

                CoilType testMP1B_Coil = CoilType.WPC_Spec_TXAntenna_MP1B;



                // The MP1B coil is used with the same resonance-frequency and reference-Q
                // configuration as TC1.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(testMP1B_Coil, true, true);
                // Set Resonance frequency
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                // Set Q factor to default value
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, (uint)10);

                DialogResult mbres;
                var fomodelname = ObjComm.objhelper.GetFONameFor230Popup();
                mbres = FWAppObj.FWHost.ShowMessage("Place TPR#MP1B along with " + fomodelname + " , FOposition = Offset min " + Environment.NewLine + "Change Postion TPR with " + fomodelname + " (FOposition = FOposition + 1mm), until BSUT enters into Negotiation Phase",
                FWAppObj.FWHost.AppDisplayName,
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                // Any answer other than OK skips configuration and capture. Stop_Service and the
                // SRQ reset below still run, because they sit outside this block.
                if (mbres == DialogResult.OK)
                {
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower(5);
                    
                    // SRQ for MP and GP is enabled with 5 for the run, and both are turned off
                    // with 15 after Stop_Service, so the run's SRQ setting does not carry over to
                    // the next test.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, 5);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, 5);

                    
                    // The first argument is 4 here, where TC1 passes 3; the coil is MP1B, and the
                    // other arguments match TC1.
                    ObjComm.StartTestCase_V_1_3(4, testMP1B_Coil, SectionID.TX3_2_Pre_Power_Transfer_BPP, true, false, null, false, -1, false, 0, false, false, -1, QISpecVersion.V_1_3_0);
                    
                    // The two lists pair up by index, giving three ranges with offsets 300→0,
                    // 500→-1 and 750→-1.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 300, 500, 750 }, new List<double>() { 0, -1, -1 });
                    
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, 28800);


                    ObjComm.HwCoilAction(testCase.TestCaseEnum);
                    // The wait uses the expectation from AddStatusMsgs: one FOD response to a
                    // ReceivedPowerPacket.
                    ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Only the first capture in this list is validated by ValidateTest.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(),ComplianceSubtestEnum.Undefined, testMP1B_Coil));


                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

                // Reverses the SRQ settings made before the test start. This runs even when the
                // operator prompt was not answered OK.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false,15);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, 15);
            }
            return retStatus;
        }

        /// <summary>
        /// With no capture, FAIL is set only when the result is not already PASS, so an existing
        /// PASS is kept.
        /// </summary>
        public override bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if(testCase.TestResultObject.TestResult!= TestResult.PASS)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }
            return ret;
        }

        /// <summary>
        /// Builds three numbered sub-results: the FOD response, the power-removal timing and the
        /// FOD packet values. The returned flag stays false; the verdict is carried in qITest.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                //Response for FOD Packets

                QiDataResultsModel.QITestResult qIResult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of FOD packets", 1);

                QiDataResultsModel.QITestResult qTiming = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Timing for Removal of Power signal", 2);

                QiDataResultsModel.QITestResult qfod = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FOD packets", 3);

                // Expected Q factor and resonance frequency are derived from ReferenceCoil1 in the
                // test dependencies.
                double dFactor = ObjComm.objhelper.updateCoilQFactor((CoilType)testCase.fieldTestDependencies.ReferenceCoil1);
                double dResFreq = ObjComm.objhelper.updateCoilResonenseFreq((CoilType)testCase.fieldTestDependencies.ReferenceCoil1);

                // First looks for a negotiation phase that holds a Received_Power_Hold_Off packet
                // with the value 1, and falls back to one with the value 0. Only a null result is
                // treated as a failure; the message count is not checked here.
                QIPhaseControl qiPC = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.ReceivedPowerPacket, 1, MsgDecodedEnum.Received_Power_Hold_Off, false);
                if (qiPC == null)
                    qiPC = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.ReceivedPowerPacket, 0, MsgDecodedEnum.Received_Power_Hold_Off, false);



                if (qiPC != null)
                {
                    List<QIMsg> qIMsgs = new List<QIMsg>();
                    // Up to two packets are collected, value 0 first and then 1. A missing packet
                    // is skipped, and an empty list leaves qIResult and qfod added without
                    // updates.
                    QIMsg predonepkt = ObjComm.objhelper.GetExpectedLastQIMessage(qiPC?.qIMsgs, MsgType.ReceivedPowerPacket, MsgDecodedEnum.Received_Power_Hold_Off, 0);
                    QIMsg posdonepkt = ObjComm.objhelper.GetExpectedLastQIMessage(qiPC?.qIMsgs, MsgType.ReceivedPowerPacket, MsgDecodedEnum.Received_Power_Hold_Off, 1);

                    if (predonepkt != null)
                        qIMsgs.Add(predonepkt);
                    if (posdonepkt != null)
                        qIMsgs.Add(posdonepkt);

                    foreach (QIMsg qIMsg in qIMsgs)
                    {
                        string strname = "FOD";
                        QIProtocolTimeParams qIProto = new QIProtocolTimeParams();



                        QIMsgElement decodedelement = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.FOD_Status);

                        // Status 0 targets dFactor minus 10%, made an int by
                        // nearestNumberToDouble, with a ±1 window. For example, dFactor 40 gives
                        // 36, so values from 35 to 37 pass.
                        if (decodedelement?.DecodedVal == 0)
                        {
                            int nearvalFOD_Q = 0;
                            double value = dFactor - (dFactor * 10) / 100;
                            nearvalFOD_Q = ObjComm.objhelper.nearestNumberToDouble(value);
                            strname = "FOD/QF";
                            QIMsgElement dEle = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.FOD_Q_Factor);
                            if (dEle == null || dEle.ParamValue < nearvalFOD_Q - 1 || dEle.ParamValue > nearvalFOD_Q + 1)
                                qfod.UpdateTestResult(TestResult.FAIL);
                            else
                                qfod.UpdateTestResult(TestResult.PASS);

                            qfod.UpdateTestDesc("Tester set FOD/QF value to " + dEle?.ParamValue.ToString("#0.##"));

                        }
                        else if (decodedelement?.DecodedVal == 1)
                        {
                            // Status 1 targets dResFreq plus 2%, with the same window. For
                            // example, dResFreq 150 gives 153, so values from 152 to 154 pass. Any
                            // other status leaves qfod unchanged.
                            int nearvalFOD_RF = 0;
                            double value = dResFreq + (dResFreq * 2) / 100;
                            nearvalFOD_RF = ObjComm.objhelper.nearestNumberToDouble(value);
                            strname = "FOD/RF";
                            QIMsgElement dEle = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.FOD_Q_Factor);
                            if (dEle == null || dEle.ParamValue < nearvalFOD_RF - 1 || dEle.ParamValue > nearvalFOD_RF + 1)
                                qfod.UpdateTestResult(TestResult.FAIL);
                            else
                                qfod.UpdateTestResult(TestResult.PASS);
                            qfod.UpdateTestDesc("Tester set FOD/RF value to " + dEle?.ParamValue.ToString("#0.##"));
                        }

                        // The response is looked up within the selected negotiation phase's
                        // messages.
                        var FODpkt = ObjComm.objhelper.GetQImessageResponse(qiPC?.qIMsgs, qIMsg, MsgDecodedEnum.FOD_Response);
                        if (FODpkt != null)
                        {
                            // A NAK passes the response check and then starts the power-removal
                            // check in the power-transfer phase that follows qiPC.index. The loop
                            // exits afterwards, so a NAK on the first packet skips the second one.
                            if (FODpkt.msgType == MsgType.FODHWResponsePacket_NAK)
                            {
                                qIResult.UpdateTestResult(TestResult.PASS);
                                qIResult.UpdateTestDesc("Received Response for " + strname + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI) + " is " + FODpkt.msgType.ToString());

                                ModuleHelperTPR.Map_TestResult_Index_Timing(qIResult, FODpkt.GlobalPktIndex, FODpkt.dStartTime, FODpkt.dStartTime);


                                QIPhaseControl QInegphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, qiPC.index);
                                QIMsg EPTzerograntcfg = ObjComm.objhelper.GetExpectedPacketfromPhase(QInegphase, MsgType.EPTPacketZeroGrant, 1);
                                if (EPTzerograntcfg != null)
                                {

                                    // Same 5-unit limit as TC1; a missing zero-grant packet is
                                    // graded as a failed power removal.
                                    double dTime = EPTzerograntcfg.dStartTime - FODpkt.dStopTime;

                                    if (dTime <= 5)
                                        qTiming.UpdateTestResult(TestResult.PASS);
                                    else
                                        qTiming.UpdateTestResult(TestResult.FAIL);


                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qTiming, FODpkt.GlobalPktIndex, EPTzerograntcfg.dStartTime, FODpkt.dStopTime);
                                    qTiming.UpdateTestDesc("BSUT removed the power signal at " + StaticHelpers.FormatTime(EPTzerograntcfg.dStartTime, Units.MILLI) + " after receiving NAK Response with Tremoval : " + StaticHelpers.FormatTime(dTime, Units.MILLI));
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.T_removal_Measured, EPTzerograntcfg?.dStartTime.ToString(), dTime * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.mili));


                                }
                                else
                                {
                                    qTiming.UpdateTestResult(TestResult.FAIL);
                                    qTiming.UpdateTestDesc("BSUT unable to remove the power signal");
                                }
                                // The timing sub-result is added only after a NAK.
                                qITest.AddTest(qTiming);
                                break;
                            }
                            else if (FODpkt.msgType == MsgType.FODHWResponsePacket_ACK)
                            {
                                // An ACK passes the response check and lets the loop check the
                                // next packet.
                                qIResult.UpdateTestResult(TestResult.PASS);
                                qIResult.UpdateTestDesc("Received Response for " + strname + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI) + " is " + FODpkt.msgType.ToString());

                            }
                            else
                            {
                                qIResult.UpdateTestResult(TestResult.FAIL);
                                qIResult.UpdateTestDesc("Received Response for " + strname + "packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI) + " is " + FODpkt.msgType.ToString());
                            }
                        }
                        else
                        {
                            // No FOD response to this packet fails the response check.
                            qIResult.UpdateTestResult(TestResult.FAIL);
                            qIResult.UpdateTestDesc("No response for " + strname + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI));
                        }
                    }
                    qITest.AddTest(qIResult);
                    qITest.AddTest(qfod);
                }
                else
                {
                    // Without a matching negotiation phase, only a failing response sub-result is
                    // reported.
                    qIResult.UpdateTestResult(TestResult.FAIL);
                    qIResult.UpdateTestDesc("BSUT could not able to enter into Negotiation Phase with FOD packets, Verify the setup and rerun");
                    qITest.AddTest(qIResult);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; sub-results not yet added are dropped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Operations, testCase.TestId + "-> ValidateTest()" + ex);
            }
            return ret;
        }


        /// <summary>
        /// Same wait expectation as TC1: a single FOD response to a ReceivedPowerPacket, with
        /// operator texts for the received and pending states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement msg1 = new StatusMessageElement(MsgType.ReceivedPowerPacket, false, 1, MsgDecodedEnum.FOD_Response, null);
            msg1.strReceivedExpData = "Tester sent FOD data packet.";
            msg1.strNotreceivedExpData = "Tester yet to send FOD data packet, please adjust the coil";

            lstStatusMsgs.Add(msg1);

            StatusMessage m_statusMsg = new StatusMessage(lstStatusMsgs, 1);
            return m_statusMsg;
        }
    }
}
