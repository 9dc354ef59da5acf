/*
 * Runs a compliance check in which the tester, using coil 6, puts a proprietary packet labelled
 * 0x38 into the power transfer phase, and the base station under test must answer it.
 * ExecuteTestcase starts the service, configures the tester with bytes decoded from an enum value,
 * asks the operator to insert the coil and set the load, waits for the status messages that
 * AddStatusMsgs builds, and stores the captured messages in a validation helper. ValidateTest must
 * run afterwards. It passes the first stored helper to ValidateSubTest, which looks for the power
 * transfer phase, the proprietary packet, four RP/0, CE, PROP sequences and the reply to each
 * PROP, and adds a numbered sub-result for each check to the test case result.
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
    /// The framework drives this class through the overridden members, and ExecuteTestcase and
    /// ValidateTest share state only through the inherited qIvalidationhelpers list.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_027 : TCExecutionAbstract
    {

        /// <summary>
        /// Always returns false. The service starts before the selection check and stops after it,
        /// so an unselected case still opens and closes it without capturing anything.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool continueExecution = false;
            ObjComm.Start_Service(this.testCase.TestId);

            // Only a selected case adds a helper, so an unselected case is later marked FAIL by
            // ValidateTest.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> iAddParam = new List<byte>();
                // The bytes decoded from this enum value are passed on to StartTestCase_V_1_3, and
                // they replace the empty list created on the line above.
                iAddParam = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.OID_Defined_Proprietary_Packet);
                // This one value sets the tester configuration, both operator prompts and the
                // validation helper, so changing it changes all four.
                var iCoilType = CoilType.Coil6;
                ObjComm.StartTestCase_V_1_3(3, iCoilType, SectionID.Phase_Configurations_Power_Transfer_Phase, true, true, iAddParam);
                // The coil prompted for insertion is the one used for the power load and the
                // validation helper.
                ObjComm.Pol_UserInteractions(TestAction.InsertCoil, iCoilType);
                ObjComm.Pol_UserInteractions(TestAction.SetPowerLoad, iCoilType);

                // Waits for the status messages from AddStatusMsgs, up to the two-minute delay;
                // the helper is then built from whatever Getupdatedmsgs returns at that point.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest reads only index 0 of this list.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ValidationAll, iCoilType));
            }
            ObjComm.Stop_Service(this.testCase.TestId);
            return continueExecution;
        }

        /// <summary>
        /// ExecuteTestcase must have added a helper first; with an empty list the whole case is
        /// marked FAIL and given a setup hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool continueValidation = false;

            if (qIvalidationhelpers.Count > 0)
            {
                continueValidation = ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Hands the result the object already holds back to UpdateTestResult after
                // ValidateSubTest has added its sub-results.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return continueValidation;
        }

        /// <summary>
        /// The checks are nested. A missing phase stops after sub-result 1, a missing proprietary
        /// packet stops after sub-result 2, and only then are the four sequence passes made. Every
        /// path returns false, including the exception path.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool continueValidation = false;

            try
            {
                
                // The trailing numbers 1 to 4 are sub-result indices; results 3 and 4 are created
                // again inside the loop on each pass.
                QITestResult objPower_Transfer_Phase = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult objProp_0x38 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary 0x38 Packet", 2);
                QITestResult objInserted_Packet = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet 0x38 sequence", 3);
                QITestResult objResponse_Proprietary_0x38 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Proprietary 0x38 Packet", 4);


                // A null result means no power transfer phase was found in the captured phases,
                // and only a FAIL for sub-result 1 is recorded.
                QIPhaseControl ptxphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_Transfer_Phase_PTx, 0, 0, default(MsgType));
                if (ptxphase != null)
                {
                    objPower_Transfer_Phase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(objPower_Transfer_Phase);

                    // The search covers only the messages of the phase found above. The packet's
                    // start time is reported in microseconds, and its index and timing are linked
                    // to sub-result 2.
                    QIMsg objProp = ObjComm.objhelper.GetExpectedPacketfromPhase(ptxphase, MsgType.Proprietary);
                    if (objProp != null)
                    {
                        objProp_0x38.UpdateTestResult(TestResult.PASS);
                        objProp_0x38.UpdateTestDesc("Tester sent Proprietary packet at " + StaticHelpers.FormatTime(objProp.dStartTime, Units.uS));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(objProp_0x38, objProp.GlobalPktIndex, objProp.dStartTime, objProp.dStopTime);
                        qITest.AddTest(objProp_0x38);

                        // This list gives both the expected order (received power, configuration,
                        // proprietary) and the length a pass must match: exactly three messages.
                        List<MsgType> sequence_PTx = new List<MsgType> { MsgType.ReceivedPowerPkt, MsgType.Configuration, MsgType.Proprietary };
                        List<MsgType> Mismatch_PTx = null;
                        // Each pass gives iCnt to GetQImsgSequencefromList, so sub-results 3 and 4
                        // are each added four times. The failure text counts the passes from one,
                        // so iCnt 2 reads "for 3 time.".
                        for (int iCnt = 0; iCnt < 4; iCnt++)
                        {
                            List<QIMsg> ptxSequence = ObjComm.objhelper.GetQImsgSequencefromList(ptxphase.qIMsgs, sequence_PTx, out Mismatch_PTx, iCnt);
                            objInserted_Packet = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet 0x38 sequence", 3);
                            // The null-conditional makes a null sequence compare unequal to the
                            // count, so it takes the failure branch.
                            if (ptxSequence?.Count == sequence_PTx.Count)
                            {
                                if (ptxSequence[0].msgType == MsgType.ReceivedPowerPkt)
                                {
                                    var value_rp0 = ObjComm.objhelper.GetQIdecodedElement(ptxSequence[0].iMsgElements, MsgDecodedEnum.Received_Power_Value);
                                    // The received power value must be 0. Any other decoded value
                                    // is shown in the description as RP/ followed by that value.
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
                                // Runs after the RP/0 check and calls UpdateTestResult and
                                // UpdateTestDesc again on the same sub-result; more than one
                                // mismatched type means FAIL.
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

                                // The PROP message from the matched sequence is used to look for
                                // the base station's reply among all messages of the phase.
                                QIMsg expProp = ptxSequence.Find(x => x.msgType == MsgType.Proprietary);
                                if (expProp != null)
                                {
                                    QIMsg objResponse = ObjComm.objhelper.GetQImessageResponse(ptxphase.qIMsgs, expProp, MsgDecodedEnum.No_Parameter);
                                    objResponse_Proprietary_0x38 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Proprietary 0x38 Packet", 4);
                                    if (objResponse != null)
                                    {
                                        // Control Error or End Power Transfer passes, and Charge
                                        // Status or Power Control Hold gives a warning. The
                                        // description and timing are set whatever the reply type.
                                        if ((objResponse.msgType == MsgType.Control_Error) || (objResponse.msgType == MsgType.End_Power_Transfer))
                                            objResponse_Proprietary_0x38.UpdateTestResult(TestResult.PASS);
                                        else if ((objResponse.msgType == MsgType.Charge_Status) || (objResponse.msgType == MsgType.PowerControlHold))
                                            objResponse_Proprietary_0x38.UpdateTestResult(TestResult.Warning);

                                        objResponse_Proprietary_0x38.UpdateTestDesc("BSUT generated " + objResponse.msgType.ToString() + " response for PROP packet at " + StaticHelpers.FormatTime(objResponse.dStartTime, Units.uS));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(objResponse_Proprietary_0x38, objResponse.GlobalPktIndex, objResponse.dStartTime, objResponse.dStopTime);
                                    }
                                    else
                                    {
                                        // With no reply, the failure is timed at the PROP packet
                                        // itself.
                                        objResponse_Proprietary_0x38.UpdateTestResult(TestResult.FAIL);
                                        objResponse_Proprietary_0x38.UpdateTestDesc("No Response is observed for PROP packet at " + StaticHelpers.FormatTime(expProp.dStartTime, Units.uS));
                                    }
                                }
                            }
                            else
                            {
                                // The pass with iCnt 0 reads "for 1 time.", so the number matches
                                // the pass as a person would count it.
                                objInserted_Packet.UpdateTestResult(TestResult.FAIL);
                                objInserted_Packet.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP for " + (iCnt + 1) + " time.");
                            }
                            // Both sub-results are added on every pass, whichever branch ran.
                            qITest.AddTest(objInserted_Packet);
                            qITest.AddTest(objResponse_Proprietary_0x38);
                        }
                    }
                    else
                    {
                        objProp_0x38.UpdateTestResult(TestResult.FAIL);
                        objProp_0x38.UpdateTestDesc("Tester failed to send PROP packet.");
                        qITest.AddTest(objProp_0x38);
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
                // The exception text is logged under the test id; sub-results added before the
                // throw stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + "--> ValidateTest()" + ex);
            }

            return continueValidation;
        }

        /// <summary>
        /// Builds the two entries that waitforvalidMsgs watches while the operator positions the
        /// coil: a Configuration message showing that communication is up, then the Proprietary
        /// packet. Each entry carries the text shown once it is seen and the text shown while it is
        /// still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statuslist = new List<StatusMessageElement>();
            StatusMessageElement sme_PTXConf = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.No_Parameter);
            sme_PTXConf.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sme_PTXConf.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statuslist.Add(sme_PTXConf);
            StatusMessageElement sme_Prop = new StatusMessageElement(MsgType.Proprietary, false, 2, MsgDecodedEnum.No_Parameter);
            sme_Prop.strReceivedExpData = "Tester sent Prop 0x38 data packet.";
            sme_Prop.strNotreceivedExpData = "Tester yet to send Prop 0x38, please adjust the coil!";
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
