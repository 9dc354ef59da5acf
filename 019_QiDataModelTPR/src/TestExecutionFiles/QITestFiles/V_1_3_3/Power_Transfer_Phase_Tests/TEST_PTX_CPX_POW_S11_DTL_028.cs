/*
 * Runs the same power transfer phase check as the 0x38 case, but the tester, using coil 6, sends a
 * proprietary packet labelled 0x48 of message type Proprietary1. It configures the tester from a
 * different enum value. ExecuteTestcase starts the service, configures the tester, asks the
 * operator to insert the coil and set the load, waits for the Configuration and Proprietary1
 * status messages, and saves the captured messages in a helper. ValidateTest then passes that
 * helper to ValidateSubTest, which records numbered sub-results for the phase, the packet, four
 * RP/0, CE, PROP sequence passes and the base station's reply to each PROP.
 */
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TelroTraTPR;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// ExecuteTestcase fills the inherited qIvalidationhelpers list and ValidateTest reads it, so
    /// the framework must call them in that order.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_028 : TCExecutionAbstract
    {

        /// <summary>
        /// Returns false in every case. Start_Service and Stop_Service are called even when the
        /// case is not selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool continueExecution = false;
            ObjComm.Start_Service(this.testCase.TestId);

            // If the case is not selected, nothing is captured and ValidateTest falls into its
            // FAIL branch.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> iAddParam = new List<byte>();
                // The decoded bytes for the non-catalogue proprietary packet replace the empty
                // list made just before and go to StartTestCase_V_1_3.
                iAddParam = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.OID_Defined_Noncat_PTx_Proprietary_Packet);
                // The same coil value reaches the configuration, both prompts and the helper, so
                // all four change together.
                var iCoilType = CoilType.Coil6;
                ObjComm.StartTestCase_V_1_3(3, iCoilType, SectionID.Phase_Configurations_Power_Transfer_Phase, true, true, iAddParam);
                // The coil prompted for insertion is the one used for the power load and the
                // validation helper.
                ObjComm.Pol_UserInteractions(TestAction.InsertCoil, iCoilType);
                ObjComm.Pol_UserInteractions(TestAction.SetPowerLoad, iCoilType);

                // Blocks until the expected status messages arrive or the two-minute delay runs
                // out, then keeps what Getupdatedmsgs returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ValidationAll, iCoilType));
            }
            ObjComm.Stop_Service(this.testCase.TestId);
            return continueExecution;
        }

        public override bool ValidateTest()
        {
            bool continueValidation = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is checked, even if more than one is in the list.
                continueValidation = ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                // This hint is the only description set when nothing was captured.
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return continueValidation;
        }

        /// <summary>
        /// Each level runs only if the level above succeeded: phase, then the Proprietary1 packet,
        /// then four sequence passes. Exceptions are logged and the method still returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool continueValidation = false;

            try
            {

                // Indices 1 to 4 order the sub-results; 3 and 4 are created again on every loop
                // pass.
                QITestResult objPower_Transfer_Phase = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult objProp_0x48 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary 0x48 Packet", 2);
                QITestResult objInserted_Packet = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                QITestResult objResponse_Proprietary_0x48 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Proprietary 0x48 Packet", 4);


                // No power transfer phase means FAIL on sub-result 1 and no further checks.
                QIPhaseControl ptxphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_Transfer_Phase_PTx, 0, 0, default(MsgType));
                if (ptxphase != null)
                {
                    objPower_Transfer_Phase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(objPower_Transfer_Phase);

                    // Looks for Proprietary1, the 0x48 type, rather than Proprietary; the match is
                    // limited to this phase's messages.
                    QIMsg objProp = ObjComm.objhelper.GetExpectedPacketfromPhase(ptxphase, MsgType.Proprietary1);
                    if (objProp != null)
                    {
                        objProp_0x48.UpdateTestResult(TestResult.PASS);
                        objProp_0x48.UpdateTestDesc("Tester sent Proprietary packet at " + StaticHelpers.FormatTime(objProp.dStartTime, Units.uS));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(objProp_0x48, objProp.GlobalPktIndex, objProp.dStartTime, objProp.dStopTime);
                        qITest.AddTest(objProp_0x48);

                        // The sequence ends with Proprietary1, so a 0x38 packet in the same
                        // position would not match. A pass matches only when all three messages
                        // come back.
                        List<MsgType> sequence_PTx = new List<MsgType> { MsgType.ReceivedPowerPkt, MsgType.Configuration, MsgType.Proprietary1 };
                        List<MsgType> Mismatch_PTx = null;
                        // Four passes add sub-results 3 and 4 four times each; iCnt selects the
                        // pass given to GetQImsgSequencefromList.
                        for(int iCnt=0;iCnt<4;iCnt++)
                        {
                            List<QIMsg> ptxSequence = ObjComm.objhelper.GetQImsgSequencefromList(ptxphase.qIMsgs, sequence_PTx, out Mismatch_PTx, iCnt);
                            objInserted_Packet = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                            // A null or short sequence fails sub-result 3 for this pass.
                            if (ptxSequence?.Count == sequence_PTx.Count)
                            {
                                if (ptxSequence[0].msgType == MsgType.ReceivedPowerPkt)
                                {
                                    var value_rp0 = ObjComm.objhelper.GetQIdecodedElement(ptxSequence[0].iMsgElements, MsgDecodedEnum.Received_Power_Value);
                                    // Only a received power value of 0 passes; for example, a
                                    // decoded value of 5 would be reported as RP/5.
                                    if (value_rp0.ParamValue == 0)
                                    {
                                        objInserted_Packet.UpdateTestResult(TestResult.PASS);
                                        objInserted_Packet.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(ptxSequence.First().dStartTime, Units.uS));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(objInserted_Packet, ptxSequence.First().GlobalPktIndex, ptxSequence.First().dStartTime, ptxSequence.First().dStopTime);
                                    }
                                    else
                                    {
                                        objInserted_Packet.UpdateTestResult(TestResult.FAIL);
                                        objInserted_Packet.UpdateTestDesc("Tester sent RP/" + value_rp0.DecodedVal + " in the sequence, at " + StaticHelpers.FormatTime(ptxSequence.First().dStartTime, Units.uS));
                                    }
                                }
                                // Re-sets the same sub-result after the RP/0 check; more than one
                                // mismatched type gives FAIL, otherwise PASS with the first
                                // packet's timing.
                                if (Mismatch_PTx.Count > 1)
                                {
                                    objInserted_Packet.UpdateTestResult(TestResult.FAIL);
                                    objInserted_Packet.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP");
                                }
                                else
                                {
                                    objInserted_Packet.UpdateTestResult(TestResult.PASS);
                                    objInserted_Packet.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE PROP at " + StaticHelpers.FormatTime(ptxSequence.First().dStartTime, Units.uS));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(objInserted_Packet, ptxSequence.First().GlobalPktIndex, ptxSequence.First().dStartTime, ptxSequence.First().dStopTime);
                                }

                                // Finds the Proprietary1 entry in the matched sequence and asks
                                // for the reply to it across the whole phase.
                                QIMsg expProp = ptxSequence.Find(x => x.msgType == MsgType.Proprietary1);
                                if (expProp != null)
                                {
                                    QIMsg objResponse = ObjComm.objhelper.GetQImessageResponse(ptxphase.qIMsgs, expProp, MsgDecodedEnum.No_Parameter);
                                    objResponse_Proprietary_0x48 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Proprietary 0x48 Packet", 4);
                                    if (objResponse != null)
                                    {
                                        // Control Error or End Power Transfer gives PASS, and
                                        // Charge Status or Power Control Hold gives Warning. The
                                        // description and timing are written for any reply type.
                                        if ((objResponse.msgType == MsgType.Control_Error) || (objResponse.msgType == MsgType.End_Power_Transfer))
                                            objResponse_Proprietary_0x48.UpdateTestResult(TestResult.PASS);
                                        else if ((objResponse.msgType == MsgType.Charge_Status) || (objResponse.msgType == MsgType.PowerControlHold))
                                            objResponse_Proprietary_0x48.UpdateTestResult(TestResult.Warning);

                                        objResponse_Proprietary_0x48.UpdateTestDesc("BSUT generated " + objResponse.msgType.ToString() + " response for PROP packet at " + StaticHelpers.FormatTime(objResponse.dStartTime, Units.uS));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(objResponse_Proprietary_0x48, objResponse.GlobalPktIndex, objResponse.dStartTime, objResponse.dStopTime);
                                    }
                                    else
                                    {
                                        // When there is no reply, the report uses the PROP
                                        // packet's start time.
                                        objResponse_Proprietary_0x48.UpdateTestResult(TestResult.FAIL);
                                        objResponse_Proprietary_0x48.UpdateTestDesc("No Response is observed for PROP packet at " + StaticHelpers.FormatTime(expProp.dStartTime, Units.uS));
                                    }
                                }
                            }
                            else
                            {
                                objInserted_Packet.UpdateTestResult(TestResult.FAIL);
                                // iCnt counts from zero, so the text adds one: the fourth pass
                                // reads "for 4 time.".
                                objInserted_Packet.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP for " + (iCnt + 1) + " time.");
                            }
                            // Both sub-results are added on each pass, whatever path ran.
                            qITest.AddTest(objInserted_Packet);
                            qITest.AddTest(objResponse_Proprietary_0x48);
                        }
                    }
                    else
                    {
                        objProp_0x48.UpdateTestResult(TestResult.FAIL);
                        objProp_0x48.UpdateTestDesc("Tester failed to send PROP packet.");
                        qITest.AddTest(objProp_0x48);
                    }

                }
                else
                {
                    objPower_Transfer_Phase.UpdateTestResult(TestResult.FAIL);
                    objPower_Transfer_Phase.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(objPower_Transfer_Phase);
                }
            }
            catch (Exception ex)
            {
                // Logs the test id with the exception; sub-results already added stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + "--> ValidateTest()" + ex);
            }

            return continueValidation;
        }

        /// <summary>
        /// Lists Configuration, then Proprietary1, for waitforvalidMsgs to watch. Each entry has
        /// operator text for when it has been seen and for when the coil still needs adjusting.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statuslist = new List<StatusMessageElement>();
            StatusMessageElement sme_PTXConf = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.No_Parameter);
            sme_PTXConf.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sme_PTXConf.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statuslist.Add(sme_PTXConf);
            StatusMessageElement sme_Prop = new StatusMessageElement(MsgType.Proprietary1, false, 2, MsgDecodedEnum.No_Parameter);
            sme_Prop.strReceivedExpData = "Tester sent Prop 0x48 data packet.";
            sme_Prop.strNotreceivedExpData = "Tester yet to send Prop 0x48, please adjust the coil!";
            statuslist.Add(sme_Prop);
            return new StatusMessage(statuslist, 2);
        }

        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false without checking anything.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
