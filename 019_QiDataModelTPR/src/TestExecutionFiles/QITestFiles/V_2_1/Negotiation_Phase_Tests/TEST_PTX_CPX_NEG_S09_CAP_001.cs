/*
 * Runs a negotiation-phase capability test in two stages. ExecuteTestcase starts the service,
 * drives the tester through the abstract-load setup, waits for the packets listed by AddStatusMsgs
 * and stores the captured messages in one validation helper. ValidateTest then grades that helper
 * through ValidateSubTest. If nothing was captured, it marks the run skipped or tool-failed
 * instead. ValidateSubTest finds the negotiation phase carrying the 0x31 data packet and takes the
 * reply to it. When that reply is a CCDPTC packet, it checks the power, bit and reserved fields
 * against fixed values and the ESDF configuration, adding each check as a child result.
 */
using AppFrameWork;
using System.Collections.Generic;
using System;
using QiDataResultsModel;
using LordeLix;
using TelroTraTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Negotiation_Phase_Tests
{
    internal class TEST_PTX_CPX_NEG_S09_CAP_001 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            // There are no preconditions here, so validation is always allowed to proceed.
            return true;
        }
        public override bool ExecuteTestcase()
        {
            // status is never changed below, so ExecuteTestcase returns false on every path. Pass
            // and fail come only from the child results added in ValidateSubTest.
            bool status = false;
            // The service is started before the selection check and stopped after it. An
            // unselected test therefore still opens and closes the service but stores no helper.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the test case on the abstract-load coil for the abstract load power
                // section with spec version V_1_3. The other arguments are passed through as
                // written.
                ObjComm.StartTestCase_V_1_3(29,
                    CoilType.PtMagAbstractLoad, SectionID.ABSTRACT_LOAD_POWER, false,
                    Convert.ToBoolean(true), null, false, -1, true, 0, false, false, -1,
                    QISpecVersion.V_1_3);
                // Issues user action 1_1 on the main coil and then action 3 on the abstract-load
                // coil. Both run before the wait, so the packets it watches for come after these
                // steps.
                ObjComm.Pol_UserInteractions(TestAction.Action_1_1, CoilType.MainCoil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Action_3, CoilType.PtMagAbstractLoad, true, true, false);
                // Waits on the configuration and PTC packets described by AddStatusMsgs, counting
                // from ObjComm.iFWmsupdateCount. The numeric arguments are passed through
                // unchanged.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Adds one helper per run, holding the updated messages and tagged with the
                // abstract-load coil. ValidateTest grades only the first entry in the list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.PtMagAbstractLoad));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }
        public override bool ValidateTest()
        {
            bool status = false;
            // An empty list means ExecuteTestcase stored nothing, for example because the test was
            // not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateSubTest(testCase.TestResultObject,
                    qIvalidationhelpers[0]);
                // Called after ValidateSubTest has added its children, passing back the overall
                // result that the object already holds at that point.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // A user stop is turned into SKIPPED by direct assignment. Any other missing
                // capture is reported as a tool failure with a hint to check the setup.
                if (testCase.TestResultObject.TestResult == TestResult.UserDefinedStop)
                {
                    testCase.TestResultObject.TestResult = TestResult.SKIPPED;
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.ToolFailed);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            // Returns false when nothing was captured, otherwise whatever ValidateSubTest
            // returned.
            return status;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // status stays false here too; the verdicts live in the child results added to qITest.
            bool status = false;
            try
            {
                // Ten child results are built up front, each named after the test ID and given its
                // own number (2 to 10, then 12). Only those reached by the branches below are
                // added to qITest.
                QITestResult qITestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 2);
                QITestResult qITestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ/CAP packet", 3);

                QITestResult qITestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Negotiable Load power in GRQ/CAP packet", 4);

                QITestResult qITestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Potential Load Power in GRQ/CAP packet", 5);

                QITestResult qITestResult4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Check Potential Load >= Negotiable Load", 6);

                QITestResult qITestResult5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Check Potential Load Power", 7);

                QITestResult qITestResult6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate AR bit", 8);

                QITestResult qITestResult7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate OB bit", 9);

                QITestResult qITestResult8 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate WPID bit", 10);

                QITestResult qITestResult9 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Reserved bits", 12);

                // Searches the captured phases for a negotiation phase holding a CCIDPCI data
                // message with value 0x31. If none exists, only the first child is recorded, as a
                // tool failure.
                QIPhaseControl phaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl,
                    Phase_Type.Negotiation_phase, MsgType.CCIDPCI, 0x31, MsgDecodedEnum.Data, false);
                if (phaseControl != null)
                {
                    qITestResult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestResult);
                    // Pulls that same message out of the phase so its packet index and timing can
                    // be attached to the GRQ/CAP child.
                    QIMsg qIMsg = ObjComm.objhelper.GetExpectedQIMessage(phaseControl.qIMsgs, MsgType.CCIDPCI, MsgDecodedEnum.Data, 0x31);
                    if (qIMsg != null)
                    {
                        qITestResult1.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult1, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                    }
                    else
                    {
                        qITestResult1.UpdateTestResult(TestResult.FAIL);
                        qITestResult1.UpdateTestDesc("GRQ_cap data packet is not observed.");
                    }
                    // The GRQ/CAP child is added whether it passed or failed. The checks below
                    // need the message, so a missing one ends at the branch reporting that the
                    // tester could not send it.
                    qITest.AddTest(qITestResult1);
                    if (qIMsg != null)
                    {
                        // Looks up the reply to the GRQ/CAP message in the helper's full message
                        // list, not just in the phase found above.
                        QIMsg qIMsgRes = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg, MsgDecodedEnum.POWER_LOSS_COHERENCY);
                        if (qIMsgRes != null)
                        {
                            // Only a CCDPTC reply is decoded. Any other reply type fails the
                            // negotiable-load child with the type name, and the other field checks
                            // are never added.
                            if (qIMsgRes.msgType == MsgType.CCDPTC)
                            {
                                // All eight field checks share the reply's packet index and
                                // timing. They are mapped before decoding so each child points at
                                // the packet even when its check fails.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, qIMsgRes.GlobalPktIndex, qIMsgRes.dStartTime, qIMsgRes.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult3, qIMsgRes.GlobalPktIndex, qIMsgRes.dStartTime, qIMsgRes.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult4, qIMsgRes.GlobalPktIndex, qIMsgRes.dStartTime, qIMsgRes.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult5, qIMsgRes.GlobalPktIndex, qIMsgRes.dStartTime, qIMsgRes.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult6, qIMsgRes.GlobalPktIndex, qIMsgRes.dStartTime, qIMsgRes.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult7, qIMsgRes.GlobalPktIndex, qIMsgRes.dStartTime, qIMsgRes.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult8, qIMsgRes.GlobalPktIndex, qIMsgRes.dStartTime, qIMsgRes.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult9, qIMsgRes.GlobalPktIndex, qIMsgRes.dStartTime, qIMsgRes.dStopTime);
                                // The raw ParamValue must be one of four accepted codes, while
                                // DecodedVal, the watt figure, goes into the description.
                                // Potential load power below follows the same rule.
                                QIMsgElement qIdecodedElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgRes.iMsgElements, MsgDecodedEnum.POWER_TRANS_POWER);
                                if (qIdecodedElement.ParamValue == 10 || qIdecodedElement.ParamValue == 16 || qIdecodedElement.ParamValue == 24 || qIdecodedElement.ParamValue == 30)
                                    qITestResult2.UpdateTestResult(TestResult.PASS);
                                else
                                    qITestResult2.UpdateTestResult(TestResult.FAIL);
                                qITestResult2.UpdateTestDesc("Negotiable Load Power of Power Transmitter Capability packet is " + qIdecodedElement.DecodedVal.ToString() + " W");

                                QIMsgElement qIdecodedElement1 = ObjComm.objhelper.GetQIdecodedElement(qIMsgRes.iMsgElements, MsgDecodedEnum.POWER_TRANS_POTENTIAL_POWER);
                                if (qIdecodedElement1.ParamValue == 10 || qIdecodedElement1.ParamValue == 16 || qIdecodedElement1.ParamValue == 24 || qIdecodedElement1.ParamValue == 30)

                                    qITestResult3.UpdateTestResult(TestResult.PASS);
                                else
                                    qITestResult3.UpdateTestResult(TestResult.FAIL);
                                qITestResult3.UpdateTestDesc("Potential Load Power of Power Transmitter Capability packet is " + qIdecodedElement1.DecodedVal.ToString() + " W");
                                // Fails only when negotiable power exceeds potential power. With
                                // negotiable 15 W and potential 15 W, the comparison is false and
                                // the child passes.
                                if (qIdecodedElement.DecodedVal > qIdecodedElement1.DecodedVal)
                                {
                                    qITestResult4.UpdateTestResult(TestResult.FAIL);
                                    qITestResult4.UpdateTestDesc("The Potential Load Power is Lesser than or equal to the Negotiable Load Power");
                                }
                                else
                                {
                                    qITestResult4.UpdateTestResult(TestResult.PASS);
                                    qITestResult4.UpdateTestDesc("The Potential Load Power is greater than or equal to the Negotiable Load Power.");
                                }

                                // Uses the decoded watt value, not the raw code, and requires an
                                // exact match with QIHelper.PotentialPowerValue. The description
                                // prints both values for the report.
                                if (qIdecodedElement1.DecodedVal != QIHelper.PotentialPowerValue)
                                    qITestResult5.UpdateTestResult(TestResult.FAIL);
                                else
                                    qITestResult5.UpdateTestResult(TestResult.PASS);
                                qITestResult5.UpdateTestDesc($"Measured Potential Load Power: " +
                                    $"{qIdecodedElement1.DecodedVal}W, " +
                                    $"Listed on Self-Declaration Form is: {QIHelper.PotentialPowerValue}W");
                                

                                // Reads the mobile-device flag from the ESDF configuration. The
                                // bool returned by TryExtractEsdfValue is not checked, so the
                                // comparison uses whatever the out parameter holds.
                                AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(
                                    ESDFElement.MOBILE_DEVICE,
                                            out bool isMobileDevice);

                                qIdecodedElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgRes.iMsgElements, MsgDecodedEnum.POWER_TRANS_AR);
                                // Turns the flag into the expected AR bit: true expects 1, false
                                // expects 0.
                                uint intValue = isMobileDevice ? 1 : (uint)0;
                                if (qIdecodedElement.ParamValue == intValue)
                                    qITestResult6.UpdateTestResult(TestResult.PASS);
                                else
                                    qITestResult6.UpdateTestResult(TestResult.FAIL);
                                qITestResult6.UpdateTestDesc("AR of Power Transmitter Capability packet is " + qIdecodedElement.DecodedVal.ToString() +
                                    ", Listed on Self-Declaration Form is: " + (isMobileDevice ? "1" : "0"));

                                // The out-of-band bit must be 0 whatever the configuration says.
                                qIdecodedElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgRes.iMsgElements, MsgDecodedEnum.POWER_TRANS_OUT_BAND);
                                if (qIdecodedElement.ParamValue == 0)
                                    qITestResult7.UpdateTestResult(TestResult.PASS);
                                else
                                    qITestResult7.UpdateTestResult(TestResult.FAIL);
                                qITestResult7.UpdateTestDesc("Out of Band of Power Transmitter Capability packet is " + qIdecodedElement.DecodedVal.ToString() + ", Expected is 0");

                                // Same pattern as the AR check: an ESDF WPIDSupport of true
                                // expects the WPID bit to be 1, and false expects 0.
                                AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(
                                    ESDFElement.WPIDSupport,
                                            out bool WPIDSupport);

                                qIdecodedElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgRes.iMsgElements, MsgDecodedEnum.POWER_TRANS_WPID_SUPPORT);
                                uint intValue1 = WPIDSupport ? 1 : (uint)0;
                                if (qIdecodedElement.ParamValue == intValue1)
                                    qITestResult8.UpdateTestResult(TestResult.PASS);
                                else
                                    qITestResult8.UpdateTestResult(TestResult.FAIL);
                                qITestResult8.UpdateTestDesc("WPID of Power Transmitter Capability packet is " + qIdecodedElement.DecodedVal.ToString() +
                                    ", Listed on Self-Declaration Form is: " + (WPIDSupport ? "1" : "0"));

                                // Both reserved fields report through qITestResult9. The first
                                // update covers bits b6 and b7 of byte B0, then the second field's
                                // result and description are applied to the same child.
                                qIdecodedElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgRes.iMsgElements, MsgDecodedEnum.POWER_TRANS_RESERVED_1);
                                if (qIdecodedElement.ParamValue == 0)
                                    qITestResult9.UpdateTestResult(TestResult.PASS);
                                else
                                    qITestResult9.UpdateTestResult(TestResult.FAIL);
                                qITestResult9.UpdateTestDesc("Bits b6 and b7 of byte B0 of Power Transmitter capability packet is " + qIdecodedElement.DecodedVal.ToString() + " Expected is 0");

                                qIdecodedElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgRes.iMsgElements, MsgDecodedEnum.POWER_TRANS_RESERVED_2_0);
                                if (qIdecodedElement.ParamValue == 0)
                                    qITestResult9.UpdateTestResult(TestResult.PASS);
                                else
                                    qITestResult9.UpdateTestResult(TestResult.FAIL);
                                qITestResult9.UpdateTestDesc("Reserved bits of Power Transmitter Capability packet is " + qIdecodedElement.DecodedVal.ToString() + ", Expected is 0");

                                // Children are added only here, after every field has been read.
                                // An exception while decoding therefore leaves none of these eight
                                // checks in qITest.
                                qITest.AddTest(qITestResult2);
                                qITest.AddTest(qITestResult3);
                                qITest.AddTest(qITestResult4);
                                qITest.AddTest(qITestResult5);
                                qITest.AddTest(qITestResult6);
                                qITest.AddTest(qITestResult7);
                                qITest.AddTest(qITestResult8);
                                qITest.AddTest(qITestResult9);
                            }
                            else
                            {
                                qITestResult2.UpdateTestDesc("Received response for GRQ/cap packet is " + qIMsgRes.msgType.ToString());
                                qITestResult2.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(qITestResult2);
                            }
                        }
                        else
                        {
                            // A missing reply is reported as ToolFailed, a setup problem, rather
                            // than as a failed check.
                            qITestResult2.UpdateTestResult(TestResult.ToolFailed);
                            qITestResult2.UpdateTestDesc("No response is logged for GRQ_cap packet, Verify the setup and rerun.");
                            qITest.AddTest(qITestResult2);
                        }
                    }
                    else
                    {
                        // Reached when the phase exists but the 0x31 message cannot be taken from
                        // it. The GRQ/CAP child has already been added as failed above.
                        qITestResult2.UpdateTestResult(TestResult.ToolFailed);
                        qITestResult2.UpdateTestDesc("Tester unable to send GRQ_cap packet, Verify the setup and rerun.");
                        qITest.AddTest(qITestResult2);
                    }
                }
                else
                {
                    // Without the phase, no message lookups run and only the phase child is added.
                    qITestResult.UpdateTestResult(TestResult.ToolFailed);
                    qITestResult.UpdateTestDesc("Could not find GRQ/cap packet");
                    qITest.AddTest(qITestResult);
                }
            }
            catch (Exception e)
            {
                // Any exception is only logged with the test ID. Children added before it stay in
                // qITest, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId
                    + " --> ValidateTest()"
                    + e);
            }
            return status;
        }
        /// <summary>
        /// Lists the two packets the wait in ExecuteTestcase watches for, a configuration packet
        /// and a PTC packet, each with the operator prompts shown when it has or has not arrived
        /// yet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> 
                StatusMessageElement = new List<StatusMessageElement>();
            StatusMessageElement qIMsgElement1 = new StatusMessageElement(MsgType.CONFG, false, 1);
            qIMsgElement1.strReceivedExpData = "Tester sent configuration data packet.";
            qIMsgElement1.strNotreceivedExpData = "Tester yet to send configuraton data packet, please adjust the coil!";
            StatusMessageElement.Add(qIMsgElement1);
            StatusMessageElement qIMsgElement2 = new StatusMessageElement(MsgType.CCDPTC, false, 2);
            qIMsgElement2.strReceivedExpData = "Tester sent PTC data packet.";
            qIMsgElement2.strNotreceivedExpData = "Tester yet to send PTC data packet, please adjust the coil!";
            StatusMessageElement.Add(qIMsgElement2);
            return new StatusMessage(StatusMessageElement, 2);
        }
    }
}
