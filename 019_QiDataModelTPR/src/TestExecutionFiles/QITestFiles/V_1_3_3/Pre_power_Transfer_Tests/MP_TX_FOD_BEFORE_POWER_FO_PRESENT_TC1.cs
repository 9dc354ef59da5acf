/*
 * Runs one pre-power-transfer FOD test with a foreign object present on the reference coil, then
 * grades the BSUT's response to the tester's FOD packets. ExecuteTestcase configures the tester
 * and coil, prompts the operator to place the TPR and object, starts the test, waits for messages
 * and stores the capture in the shared qIvalidationhelpers list. ValidateTest reads only the first
 * stored capture and passes it to ValidateSubTest. ValidateSubTest grades the FOD values the
 * tester sent, the BSUT's ACK or NAK response, and, after a NAK, how soon power was removed.
 * ExecuteTestcase must therefore run before ValidateTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Pre_power_Transfer_Tests
{
    public class MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC1 : TCExecutionAbstract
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
            // Start_Service runs before the selection check, so the Stop_Service call at the end
            // pairs with it whether or not the test case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {

                // TC1 turns the FOD test flag on; TC1a turns it off for its run.
                LordeLix.QIHelper.IsFODTestEnabled = true;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);

                CoilType testR_Coil = CoilType.WPC_Spec_TXAntenna_Ref3;                

                // The coil, resonance frequency and reference Q factor are set before the operator
                // prompt, so the tester is configured by the time the TPR is placed.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(testR_Coil, true, true);
                // Set Resonance frequency
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                // Set Q factor to default value
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, (uint)10);

                DialogResult mbres;
                var fomodelname = ObjComm.objhelper.GetFONameFor230Popup();
                // Only an OK answer leads to a capture; any other answer leaves
                // qIvalidationhelpers empty, and ValidateTest then reports that complete messages
                // could not be captured.
                mbres = FWAppObj.FWHost.ShowMessage("Place TPR#1F along with " + fomodelname + " , FOposition = Offset min " + Environment.NewLine + " Change Postion TPR with " + fomodelname + " (FOposition = FOposition + 1mm), until BSUT enters into Negotiation Phase",
                FWAppObj.FWHost.AppDisplayName,
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                if (mbres == DialogResult.OK)
                {
                    ObjComm.StartTestCase_V_1_3(3, testR_Coil, SectionID.TX3_2_Pre_Power_Transfer_BPP, true, false, null, false, -1, false, 0, false, false, -1, QISpecVersion.V_1_3_0);

                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false, 300, true, 0);


                    ObjComm.HwCoilAction(testCase.TestCaseEnum);
                    // The StatusMessage from AddStatusMsgs is the expectation passed to the wait:
                    // one FOD response to a ReceivedPowerPacket, with texts telling the operator
                    // whether the FOD packet has been sent yet.
                    ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    
                    // The capture is appended to the list that ValidateTest reads, and only its
                    // first entry is validated.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.Undefined, testR_Coil));
                }
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            // The value is false on every path; the verdict is set later by ValidateTest.
            return retStatus;
        }

        /// <summary>
        /// With a capture, grades it through ValidateSubTest and re-applies the current overall
        /// result; with none, the test is marked FAIL.
        /// </summary>
        public override bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }
            return ret;
        }

        /// <summary>
        /// Builds three sub-results, numbered 1 to 3: the FOD response, the power-removal timing
        /// and the FOD packet values. Each one is added to qITest only on the paths shown below.
        /// The returned flag stays false, so the outcome is read from qITest.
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

                // Expected values come from ReferenceCoil1 in the test's dependencies, not from
                // the coil variable used in ExecuteTestcase.
                double dFactor = ObjComm.objhelper.updateCoilQFactor((CoilType)testCase.fieldTestDependencies.ReferenceCoil1);
                double dResFreq = ObjComm.objhelper.updateCoilResonenseFreq((CoilType)testCase.fieldTestDependencies.ReferenceCoil1);

                // Takes the last negotiation phase in the capture. The null-conditional chain
                // makes qiPC null when the helper or its phase list is null.
                QIPhaseControl qiPC = qIvalidationhelper?.QIPhaseControl?.Where(x => x.PhaseType == Phase_Type.Negotiation_phase)?.LastOrDefault();
                // A null phase, or one with no messages, compares as false here and goes to the
                // failure branch.
                if (qiPC?.qIMsgs?.Count > 0)
                {
                    List<QIMsg> qIMsgs = new List<QIMsg>();
                    // Looks for a Received_Power_Hold_Off ReceivedPowerPacket with the value 0 and
                    // then one with 1, so the loop checks them in that order and skips either one
                    // that is missing.
                    QIMsg predonepkt = ObjComm.objhelper.GetExpectedLastQIMessage(qiPC?.qIMsgs, MsgType.ReceivedPowerPacket, MsgDecodedEnum.Received_Power_Hold_Off, 0);
                    QIMsg posdonepkt = ObjComm.objhelper.GetExpectedLastQIMessage(qiPC?.qIMsgs, MsgType.ReceivedPowerPacket, MsgDecodedEnum.Received_Power_Hold_Off, 1);

                    if (predonepkt != null)
                        qIMsgs.Add(predonepkt);
                    if (posdonepkt != null)
                        qIMsgs.Add(posdonepkt);

                    // If the list is empty, the loop does nothing, and qIResult and qfod are added
                    // without any update.
                    foreach (QIMsg qIMsg in qIMsgs)
                    {
                        string strname = "FOD";
                        QIProtocolTimeParams qIProto = new QIProtocolTimeParams();

                        QIMsgElement decodedelement = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.FOD_Status);


                        // FOD_Status 0 selects the Q-factor check. The target is dFactor minus
                        // 10%, turned into an int by nearestNumberToDouble, and ParamValue must be
                        // within ±1 of it. For example, dFactor 50 gives 50 - 5 = 45; if that
                        // yields 45, values from 44 to 46 pass. A status other than 0 or 1 leaves
                        // qfod unchanged and strname set to "FOD".
                        if (decodedelement?.DecodedVal == 0)
                        {
                            int nearvalFOD_Q = 0;
                            double value = dFactor - (dFactor * 10) / 100;
                            nearvalFOD_Q = ObjComm.objhelper.nearestNumberToDouble(value);
                            strname = "FOD/QF";
                            QIMsgElement dEle = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.FOD_Q_Factor);
                            // A missing element fails the check.
                            if (dEle == null || dEle.ParamValue < nearvalFOD_Q - 1 || dEle.ParamValue > nearvalFOD_Q + 1)
                                qfod.UpdateTestResult(TestResult.FAIL);
                            else
                                qfod.UpdateTestResult(TestResult.PASS);

                            qfod.UpdateTestDesc("Tester set FOD/QF value to " + dEle?.ParamValue.ToString("#0.##"));

                        }
                        else if (decodedelement?.DecodedVal == 1)
                        {
                            // FOD_Status 1 uses dResFreq plus 2% as the target, with the same ±1
                            // window. For example, dResFreq 100 gives 102, so values from 101 to
                            // 103 pass.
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

                        // Looks for the BSUT's FOD response to this packet within the same
                        // negotiation phase; a null result is graded as "No response".
                        var FODpkt = ObjComm.objhelper.GetQImessageResponse(qiPC?.qIMsgs, qIMsg, MsgDecodedEnum.FOD_Response);
                        if (FODpkt != null)
                        {
                            // A NAK passes the response check and then triggers the timing check.
                            // The loop ends after this branch, so a NAK to the first packet means
                            // the second one is never examined.
                            if (FODpkt.msgType == MsgType.FODHWResponsePacket_NAK)
                            {
                                qIResult.UpdateTestResult(TestResult.PASS);
                                qIResult.UpdateTestDesc("Received Response for " + strname + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI) + " is " + FODpkt.msgType.ToString());

                                ModuleHelperTPR.Map_TestResult_Index_Timing(qIResult, FODpkt.GlobalPktIndex, FODpkt.dStartTime, FODpkt.dStartTime);


                                // Looks for the power-transfer phase that follows the negotiation
                                // phase at qiPC.index; if there is none, or it holds no zero-grant
                                // packet, the transmitter is taken to have failed to cut power.
                                QIPhaseControl QInegphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, qiPC.index);
                                QIMsg EPTzerograntcfg = ObjComm.objhelper.GetExpectedPacketfromPhase(QInegphase, MsgType.EPTPacketZeroGrant, 1);
                                if (EPTzerograntcfg != null)
                                {

                                    // Tremoval is measured from the end of the NAK packet to the
                                    // start of the zero-grant packet, in the capture's time units,
                                    // and must be at most 5 to pass.
                                    double dTime = EPTzerograntcfg.dStartTime - FODpkt.dStopTime;

                                    if (dTime <= 5)
                                        qTiming.UpdateTestResult(TestResult.PASS);
                                    else
                                        qTiming.UpdateTestResult(TestResult.FAIL);


                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qTiming, FODpkt.GlobalPktIndex, EPTzerograntcfg.dStartTime, FODpkt.dStopTime);
                                    qTiming.UpdateTestDesc("BSUT removed the power signal at " + StaticHelpers.FormatTime(EPTzerograntcfg.dStartTime, Units.MILLI) + " after receiving NAK Response with Tremoval : " + StaticHelpers.FormatTime(dTime, Units.MILLI));
                                    // dTime is stored multiplied by 1000 with a milli prefix; for
                                    // example, 0.004 is recorded as 4.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.T_removal_Measured, EPTzerograntcfg?.dStartTime.ToString(), dTime * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.mili));


                                }
                                else
                                {
                                    qTiming.UpdateTestResult(TestResult.FAIL);
                                    qTiming.UpdateTestDesc("BSUT unable to remove the power signal");
                                }
                                // qTiming is added to qITest only on this NAK path; after an ACK
                                // or no response it does not appear.
                                qITest.AddTest(qTiming);
                                break;
                            }
                            else if (FODpkt.msgType == MsgType.FODHWResponsePacket_ACK)
                            {
                                // An ACK passes the response check and the loop moves on to the
                                // next packet.
                                qIResult.UpdateTestResult(TestResult.PASS);
                                qIResult.UpdateTestDesc("Received Response for " + strname + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI) + " is " + FODpkt.msgType.ToString());

                            }
                            else
                            {
                                qIResult.UpdateTestResult(TestResult.FAIL);
                                qIResult.UpdateTestDesc("Received Response for " + strname + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI) + " is " + FODpkt.msgType.ToString());
                            }
                        }
                        else
                        {
                            qIResult.UpdateTestResult(TestResult.FAIL);
                            qIResult.UpdateTestDesc("No response for " + strname + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI));
                        }
                    }
                    // Added in the order response, then FOD values; a timing sub-result, if any,
                    // was added earlier inside the loop.
                    qITest.AddTest(qIResult);
                    qITest.AddTest(qfod);
                }
                else
                {
                    // Without a usable negotiation phase, only the response sub-result is
                    // reported, and it is marked FAIL.
                    qIResult.UpdateTestResult(TestResult.FAIL);
                    qIResult.UpdateTestDesc("BSUT could not able to enter into Negotiation Phase with FOD packets, Verify the setup and rerun");
                    qITest.AddTest(qIResult);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Sub-results not yet added to qITest are lost, and
                // the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Operations, testCase.TestId + "-> ValidateTest()" + ex);
            }
            return ret;
        }

        /// <summary>
        /// Builds the single expectation used while waiting: a FOD response to a
        /// ReceivedPowerPacket. The two strings are the operator texts for the received and
        /// not-yet-received states.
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
