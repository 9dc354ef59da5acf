/*
 * Runs one configuration-phase sub-test in which the tester sends a configuration packet followed
 * by a chosen packet, then judges the captured traffic around that packet. ExecuteTestcase first
 * calls illegalMsgAndPacketConfigurationBasedOnEnum, which returns the packet bytes and also sets
 * the instance fields that describe what to expect. AddStatusMsgs and ValidateSubTest both read
 * those fields later, so the builder must run before either of them. ValidateTest passes the first
 * captured helper to ValidateSubTest. ValidateSubTest finds the execution window, picks the
 * configuration packet and the packet after it, and fills five numbered sub-results.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S05_ILL_002 : TCExecutionAbstract
    {
        /// <summary>
        /// Expected ParamValue of the decoded element, or for sub-tests 6 and 7 the value given to
        /// ValidateWpidPacket; -1 is used in its place for the no-detach check when it is unset.
        /// </summary>
        int? paramValue1 = null;
        /// <summary>
        /// Set only by sub-test 12; when present, the packet's Request_Parameter element must also
        /// equal it.
        /// </summary>
        int? paramValue2 = null;
        /// <summary>
        /// Compared exactly against the decoded element's DecodedVal; it is checked before
        /// paramValue1, so it wins when both are set.
        /// </summary>
        double? decodedValue = null;
        /// <summary>
        /// Set only for the Charge_Status sub-tests 8 to 11; when present, VerifyRPP alone decides
        /// sub-result 1.
        /// </summary>
        int? RPPMode = null;
        /// <summary>
        /// Message type expected after the configuration packet; normally taken from the first byte
        /// of the built packet.
        /// </summary>
        MsgType illegalPktType;
        string illegalpktname;
        /// <summary>
        /// Chooses which decoded element of the packet is inspected; when null, only the packet's
        /// time is reported, and ShutdownEnd is used in its place for the no-detach check.
        /// </summary>
        MsgDecodedEnum? expectedDecodedEnum = null;
        /// <summary>
        /// Needs no preparation before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Performs no checks and always lets execution proceed.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Everything between Start_Service and Stop_Service runs only for a selected test;
        /// otherwise just the service start and stop happen and nothing is captured.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The sub-test number taken from the enum picks the packet and fills the
                // expectation fields, so this call has to come before the status messages are
                // built.
                List<byte> pkt = illegalMsgAndPacketConfigurationBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                // Hands the built packet to the tester together with fixed arguments for the PTU
                // coil and the V_2_3_1 spec version.
                ObjComm.StartTestCase_V_1_3(17, CoilType.PTU,
                               SectionID.DesignControlParameters,
                               false,
                               true,
                               pkt,
                               false,
                               -1,
                               true,
                               0,
                               false,
                               false, -1, QISpecVersion.V_2_3_1
                                );

                // Operator prompts run in this order: set up first, then detach the PTU.
                ObjComm.Pol_UserInteractions(TestAction.SetupRequired,
                                             coiltype: CoilType.PTU,
                                            TestSensorReq: true,
                                            PolAttachStart: true,
                                            isVendorSpecific: false);

                ObjComm.Pol_UserInteractions(TestAction.DetachPTU,
                                            coiltype: CoilType.PTU,
                                            TestSensorReq: true,
                                            PolAttachStart: true,
                                            isVendorSpecific: false);

                // Waits for valid messages, passing the status list built from the current
                // illegal-packet fields so progress on the two expected packets can be shown.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Stores a snapshot of the captured messages; ValidateTest reads only the first
                // entry of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                    ComplianceSubtestEnum.NONE, CoilType.PTU));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }
        /// <summary>
        /// With no captured helper, the test is marked NA and the operator is asked to re-run.
        /// </summary>
        public override bool ValidateTest()
        {
            bool status = false;

            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result that ValidateSubTest left on the same result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return status;
        }
        /// <summary>
        /// Builds sub-results 1 to 5 (packet check, t_terminate, configuration packet, restart
        /// time, signal strength) and adds them to qITest. The outcome is carried by those
        /// sub-results and not by the returned value. An exception is logged, and any sub-results
        /// already added remain.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + illegalpktname + " packet", 1);

                QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate, true), 2);

                QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);

                QITestResult itest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_restart_after_illegal, true), 4);

                QITestResult itest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.Signal_Strength_Packet_Timing, true), 5);

                // Without the execution-start assertion the window cannot be placed, so the whole
                // test becomes NA.
                AssersionMsg assert_ExeStart = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.TestExecutionStart && x.testStatus == TestStatus.Execution_Started);
                if (assert_ExeStart == null)
                {
                    qITest.UpdateTestResult(TestResult.NA);
                    qITest.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    return status;
                }
                // The stop marker has the same message type with ExecutionStopped status; if it is
                // missing, the last captured message bounds the window instead.
                iMsg assert_testStop = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.TestExecutionStart && x.testStatus == TestStatus.ExecutionStopped);
                if (assert_testStop == null)
                    assert_testStop = qIvalidationhelper.allmgs.Last();

                // A TestAssertionIncluded message directly before the start marker pulls the
                // window start back by one. Example: start marker at index 40 and such a message
                // at 39 gives startInd 39.
                QIMsg CheckPresent_ExeStart = (QIMsg)qIvalidationhelper.allmgs.Find(x => (int)x.msgType == (int)MsgType.TestAssertionIncluded && x.iMsgInd == assert_ExeStart.iMsgInd - 1);
                int startInd = assert_ExeStart.iMsgInd;
                if (CheckPresent_ExeStart != null)
                    startInd = CheckPresent_ExeStart.iMsgInd;

                // Half-open window: it includes startInd and excludes the stop marker's index.
                List<QIMsg> testmsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.iMsgInd >= startInd && x.iMsgInd < assert_testStop.iMsgInd);

                List<List<QIMsg>> AsperDetach = ObjComm.objhelper.GetAttachToShutdownGroups(testmsgs);

                // Returns false when the PTx did not detach; noattach reports the case where no
                // illegal packet was attached at all.
                bool CheckpktNotattched = ObjComm.objhelper.UpdateResultIncaseOfNoDetach(qIvalidationhelper, illegalPktType, out bool noattach, expectedDecodedEnum ?? MsgDecodedEnum.ShutdownEnd, paramValue1 ?? -1);

                // Non-detach case: t_terminate is FAIL and the other two measurements are NA;
                // sub-results 1 and 3 are not added.
                if (!CheckpktNotattched)
                {
                    UpdateInconclusiveResultNonDetach(itest2, itest4, itest5);

                    qITest.AddTest(itest2, true);
                    qITest.AddTest(itest4, true);
                    qITest.AddTest(itest5, true);
                    return false;
                }
                else if (noattach)
                {
                    // No illegal packet: the three measurements become NA with the "No Illegal
                    // packet found" text.
                    return UpdateInconclusiveResult(qITest, itest2, itest4, itest5);
                }
                else
                {
                    // Keeps only groups that lie strictly inside the start and stop markers,
                    // judged from assert_ExeStart and not from startInd. Example: start 40 and
                    // stop 90 keep a group 41..60 but drop one that begins at 40.
                    List<List<QIMsg>> useGroups = new List<List<QIMsg>>();
                    foreach (List<QIMsg> testItem in AsperDetach)
                    {
                        if (testItem.First().iMsgInd > assert_ExeStart.iMsgInd && testItem.Last().iMsgInd < assert_testStop.iMsgInd)
                            useGroups.Add(testItem);
                    }

                    if (useGroups.Count == 0)
                    {
                        return UpdateInconclusiveResult(qITest, itest2, itest4, itest5);
                    }
                    QIMsg Illegal_pkt = null;
                    QIMsg CFG = null;
                    // The first group with a configuration packet and a later candidate packet
                    // wins, and the loop stops there.
                    foreach (List<QIMsg> kv in useGroups)
                    {
                        CFG = kv.Find(x => x.msgType == MsgType.Configuration);
                        if (CFG != null)
                        {
                            // The candidate must start after the configuration packet; when no
                            // packet of the expected type is found, any StackPacket after it is
                            // accepted.
                            Illegal_pkt = kv.Find(x => x.msgType == illegalPktType && x.dStartTime > CFG.dStartTime);
                            if (Illegal_pkt == null)
                            {
                                Illegal_pkt = kv.Find(x => (int)x.msgType == (int)MsgType.StackPacket && x.dStartTime > CFG.dStartTime);
                            }
                            if (Illegal_pkt != null)
                            {
                                break;
                            }
                        }
                    }

                    if (Illegal_pkt == null)
                    {
                        return UpdateInconclusiveResult(qITest, itest2, itest4, itest5);
                    }

                    // Starts true so that branches with no payload check end as PASS.
                    bool fialvalidation = true;
                    // Charge_Status packets with an RPP mode are judged by VerifyRPP, which sets
                    // sub-result 1 itself; the later pass/NA step skips Charge_Status.
                    if (illegalPktType == MsgType.Charge_Status && RPPMode.HasValue)
                    {
                        ObjComm.objhelper.VerifyRPP(itest1, Illegal_pkt, RPPMode.Value);
                    }
                    else if (expectedDecodedEnum != null)
                    {
                        QIMsgElement DecodedValue = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, expectedDecodedEnum.Value);
                        int testid = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                        if (DecodedValue != null)
                        {
                            // Sub-tests 6 and 7 hand the check to ValidateWpidPacket with
                            // paramValue1 as the reference.
                            if (testid == 6 || testid == 7)
                            {
                                fialvalidation = ObjComm.objhelper.ValidateWpidPacket(itest1, Illegal_pkt, DecodedValue, paramValue1.Value);
                            }
                            else if (decodedValue != null)
                            {
                                // Exact double comparison. Example for sub-test 3: a decoded 49
                                // matches and is shown as 0x31.
                                fialvalidation = DecodedValue.DecodedVal == decodedValue.Value;

                                itest1.UpdateTestDesc($"Tester sent {illegalpktname} packet is 0x{(int)DecodedValue.DecodedVal:X}{(fialvalidation ? "" : string.Format(", expected 0x{0:X}", (int)decodedValue.Value))}");
                            }
                            else if (paramValue1 != null)
                            {
                                QIMsgElement reqParam = null;
                                bool reqParamPass = false;
                                // Payload match comes first; the request parameter is looked at
                                // only when this passes.
                                fialvalidation = DecodedValue.ParamValue == paramValue1;
                                // Only sub-test 12 reaches here. A missing Request_Parameter
                                // element gives a null value, which never equals paramValue2, so
                                // the check fails.
                                if (fialvalidation && paramValue2 != null)
                                {
                                    reqParam = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Request_Parameter);
                                    reqParamPass = reqParam?.ParamValue == paramValue2;
                                    fialvalidation = reqParamPass;
                                }

                                // Example for sub-test 12 with both values matching: "payload 0x2
                                // and Request Parameter 0x10". On a mismatch, the expected value
                                // is appended after the value that failed.
                                itest1.UpdateTestDesc($"Tester sent {illegalpktname} packet with payload 0x{DecodedValue.ParamValue:X}" + (fialvalidation ? "" : string.Format(", expected 0x{0:X}", paramValue1.Value))
                                    + (paramValue2 == null ? "" : string.Format(" and Request Parameter 0x{0:X}", reqParam?.ParamValue) + (reqParamPass ? "" : string.Format(", expected 0x{0:X}", paramValue2.Value))));
                            }
                            else
                            {
                                // Element found but no value to compare, so only the packet time
                                // in milliseconds is reported.
                                itest1.UpdateTestDesc("Tester sent " + illegalpktname + " packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                            }
                        }
                        else
                        {
                            // A missing element counts as not validated, which the next step turns
                            // into NA.
                            fialvalidation = false;
                            itest1.UpdateTestDesc($"Tester sent {illegalpktname} packet but could not find the expected payload " + expectedDecodedEnum);
                        }
                    }
                    else
                    {
                        // No expectations were set (for example, sub-tests 2 and 15), so only the
                        // send time is reported.
                        if (illegalPktType != MsgType.Charge_Status)
                            itest1.UpdateTestDesc("Tester sent " + illegalpktname + " packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                    }
                    // Turns the check into PASS or NA; a failed payload check is reported as NA,
                    // not FAIL.
                    if (illegalPktType != MsgType.Charge_Status)
                    {
                        if (fialvalidation)
                            itest1.UpdateTestResult(TestResult.PASS);
                        else
                            itest1.UpdateTestResult(TestResult.NA);
                    }

                    if (CFG != null)
                    {
                        // Takes the message that comes right after the configuration packet; the
                        // candidate has to be that very message.
                        QIMsg justImmediate = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, CFG, true, MsgDecodedEnum.ShutdownEnd);

                        if (justImmediate?.msgType == Illegal_pkt.msgType)
                        {
                            // Upgrades to PASS only when the check has not already set NA or FAIL,
                            // so a failed payload check is kept.
                            if (itest1.TestResult != TestResult.NA && itest1.TestResult != TestResult.FAIL)
                                itest1.UpdateTestResult(TestResult.PASS);
                            itest1.UpdateTestDesc(illegalpktname + " packet is sent next immediate to CFG packet");
                            // Links sub-result 1 to the packet index and start and stop times of
                            // the message that followed the configuration packet.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(itest1, justImmediate.GlobalPktIndex, justImmediate.dStartTime, justImmediate.dStopTime);
                        }
                        else
                        {
                            // Not being next overrides even a passed payload check.
                            itest1.UpdateTestResult(TestResult.NA);
                            itest1.UpdateTestDesc(illegalpktname + " packet is not sent next immediate to CFG packet, Verify the setup and rerun");
                        }

                        // Sub-result 1 is added here, ahead of the measurements.
                        qITest.AddTest(itest1, true);
                        // coil vtg
                        AssersionMsg CoilVtgpkpk = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.CoilVoltageValidation && x.dStartTime > Illegal_pkt.dStartTime);
                        // Both references are looked up; a coil-voltage assertion after the packet
                        // is preferred, and the first ShutdownEnd after it is used only when no
                        // such assertion exists.
                        QIMsg Shutdownafterillegal = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.ShutdownEnd && x.dStartTime > Illegal_pkt.dStartTime);
                        if (CoilVtgpkpk != null)
                        {
                            // First signal-strength packet after the coil-voltage event, used for
                            // the VRECT check.
                            QIMsg SPP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength && x.dStartTime > CoilVtgpkpk.dStartTime);

                            // t_terminate is measured from the candidate packet to the
                            // coil-voltage event.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(itest2, CoilVtgpkpk, Illegal_pkt, testCase.m_MeasurementObj);

                            ObjComm.objhelper.Validate_t_restart_after_illegal(itest4, qIvalidationhelper, CoilVtgpkpk, out _, testCase.m_MeasurementObj, false);

                            // The constants 19 and .011 are passed unchanged to VerifyVrectMax.
                            ObjComm.objhelper.VerifyVrectMax(qIvalidationhelper, itest5, SPP, out _, CoilVtgpkpk, MsgType.Signal_Strength, testCase.m_MeasurementObj, false, 19, .011);
                        }
                        else
                        {
                            if (Shutdownafterillegal != null)
                            {
                                // Same measurements as above, but referenced to the shutdown
                                // message.
                                QIMsg SPP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength && x.dStartTime > Shutdownafterillegal.dStartTime);

                                ObjComm.objhelper.GetT_terminate(itest2, Shutdownafterillegal, Illegal_pkt, testCase.m_MeasurementObj);

                                ObjComm.objhelper.Validate_t_restart_after_illegal(itest4, qIvalidationhelper, Shutdownafterillegal, out _, testCase.m_MeasurementObj, false);

                                ObjComm.objhelper.VerifyVrectMax(qIvalidationhelper, itest5, SPP, out _, Shutdownafterillegal, MsgType.Signal_Strength, testCase.m_MeasurementObj, false, 19, .011);
                            }
                            else
                            {
                                // Neither reference was found, so the measurements get the
                                // non-detach texts and results.
                                UpdateInconclusiveResultNonDetach(itest2, itest4, itest5);
                            }
                        }

                        // Sub-results are added in the order 1, 2, 3, 4, 5.
                        qITest.AddTest(itest2, true);

                        // Sub-result 3 checks the configuration packet that came before the
                        // candidate.
                        ObjComm.objhelper.VerifyConfigurationPacket(itest3, CFG);
                        qITest.AddTest(itest3, true);

                        qITest.AddTest(itest4, true);

                        qITest.AddTest(itest5, true);
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.NA);
                        itest3.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                        qITest.AddTest(itest3, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the method name is logged; results added before the exception are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, MethodBase.GetCurrentMethod().Name + " : Unexpected Event");
            }
            return status;
        }

        /// <summary>
        /// Marks the three measurements NA and adds them to qITest; it returns false so callers can
        /// return its value directly.
        /// </summary>
        private static bool UpdateInconclusiveResult(QITestResult qITest, QITestResult itest2, QITestResult itest4, QITestResult itest5)
        {
            itest2.UpdateTestDesc("No Illegal packet found, unable to measure tterminate");
            itest2.UpdateTestResult(TestResult.NA);
            itest4.UpdateTestDesc("No Illegal packet found, unable to measure trestart_after_illegal");
            itest4.UpdateTestResult(TestResult.NA);
            itest5.UpdateTestDesc("No Illegal packet found, unable to measure VRECT");
            itest5.UpdateTestResult(TestResult.NA);

            qITest.AddTest(itest2, true);
            qITest.AddTest(itest4, true);
            qITest.AddTest(itest5, true);
            return false;
        }
        /// <summary>
        /// Sets results but does not add them; each caller adds the three sub-results itself. Only
        /// t_terminate is FAIL, because the missing power removal is the failure being reported.
        /// </summary>
        private void UpdateInconclusiveResultNonDetach(QITestResult itest2, QITestResult itest4, QITestResult itest5)
        {
            itest2.UpdateTestDesc("PTx failed to detach,unable to measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate, true));
            itest2.UpdateTestResult(TestResult.FAIL);
            itest4.UpdateTestDesc("Unable to measure trestart_after_illegal as PTx did not remove the power signal");
            itest4.UpdateTestResult(TestResult.NA);
            itest5.UpdateTestDesc("Tester did not send the next Signal strength data packet, unable to measure VRECT");
            itest5.UpdateTestResult(TestResult.NA);
        }

        /// <summary>
        /// Expected sequence for the wait: configuration packet first, then the illegal packet,
        /// both tracked until ShutdownEnd. It reads illegalPktType and illegalpktname, so it must
        /// be called after the packet builder.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listofstatusmsgs = new List<StatusMessageElement>();

            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.ShutdownEnd);
            statusMessageElement.strReceivedExpData = "Tester sent Configuration packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            listofstatusmsgs.Add(statusMessageElement);

            statusMessageElement = new StatusMessageElement(illegalPktType, false, 2, MsgDecodedEnum.ShutdownEnd);
            // The received text uses the enum name, while the not-received text uses the
            // description held in illegalpktname.
            statusMessageElement.strReceivedExpData = string.Format("Tester sent {0} data packet.", illegalPktType);
            statusMessageElement.strNotreceivedExpData = "Tester yet to send " + illegalpktname + " data packet, please adjust the coil!";
            listofstatusmsgs.Add(statusMessageElement);

            return new StatusMessage(listofstatusmsgs, 2);
        }

        /// <summary>
        /// Clears every expectation so values from an earlier sub-test cannot carry over. An
        /// unknown ID matches no case, leaves the list empty, logs an error and returns it, and
        /// illegalPktType keeps its previous value.
        /// </summary>
        private List<byte> illegalMsgAndPacketConfigurationBasedOnEnum(int testCaseID)
        {
            illegalpktname = string.Empty;
            List<byte> tmpPkt = new List<byte>();
            paramValue1 = null;
            paramValue2 = null;
            decodedValue = null;
            RPPMode = null;
            expectedDecodedEnum = null;
            try
            {
                switch (testCaseID)
                {
                    case 2:
                        // Sub-test 2 sets no expectations, so only timing and position are
                        // checked.
                        tmpPkt = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TimeOutPkt_PingPeriodFailure_1);                        
                        break;
                    case 3:
                        tmpPkt = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ChangeReqCapSpecificNP);
                        // The RequestedPowerEnum element's DecodedVal must equal 49.
                        decodedValue = 49;
                        expectedDecodedEnum = MsgDecodedEnum.RequestedPowerEnum;
                        break;

                    case 4:
                        tmpPkt = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Trans_prop_0x1N);
                        decodedValue = 1;
                        expectedDecodedEnum = MsgDecodedEnum.RequestedPowerEnum;
                        break;

                    case 5:
                        tmpPkt = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.IdenResposeInRes_Ack);
                        // The Response element's ParamValue must equal 57.
                        paramValue1 = 57;
                        expectedDecodedEnum = MsgDecodedEnum.Response;
                        break;

                    case 6:
                        tmpPkt = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.WrappedProp_Match_PPP);
                        // Sub-tests 6 and 7 share this reference value and differ only in the
                        // packet that is sent.
                        paramValue1 = 2330273;
                        expectedDecodedEnum = MsgDecodedEnum.WPID;
                        break;
                    case 7:
                        tmpPkt = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.WrappedProp_MisMatch_PPP);
                        paramValue1 = 2330273;
                        expectedDecodedEnum = MsgDecodedEnum.WPID;
                        break;

                    case 8:
                        // Sub-tests 8 to 11 append a mode byte and then 0x3A and 0x12. RPPMode
                        // equals the mode byte, and paramValue1 0x3A12 is the last two bytes read
                        // high byte first. The early return keeps illegalPktType as Charge_Status
                        // instead of taking it from the first byte.
                        tmpPkt = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ReqPermMode);
                        tmpPkt.Add(0x00);
                        tmpPkt.Add(0x3A);
                        tmpPkt.Add(0x12);
                        illegalPktType = MsgType.Charge_Status;
                        illegalpktname = EnumHelper.GetEnumDescription(illegalPktType, true);
                        paramValue1 = 0x3A12;
                        RPPMode = 0x00;
                        expectedDecodedEnum = MsgDecodedEnum.RPP_DecEnum;
                        return tmpPkt;

                    case 9:
                        tmpPkt = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ReqPermMode);
                        tmpPkt.Add(0x01);
                        tmpPkt.Add(0x3A);
                        tmpPkt.Add(0x12);
                        illegalPktType = MsgType.Charge_Status;
                        illegalpktname = EnumHelper.GetEnumDescription(illegalPktType, true);
                        paramValue1 = 0x3A12;
                        RPPMode = 0x01;
                        expectedDecodedEnum = MsgDecodedEnum.RPP_DecEnum;
                        return tmpPkt;

                    case 10:
                        tmpPkt = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ReqPermMode);
                        tmpPkt.Add(0x02);
                        tmpPkt.Add(0x3A);
                        tmpPkt.Add(0x12);
                        illegalPktType = MsgType.Charge_Status;
                        illegalpktname = EnumHelper.GetEnumDescription(illegalPktType, true);
                        paramValue1 = 0x3A12;
                        RPPMode = 0x02;
                        expectedDecodedEnum = MsgDecodedEnum.RPP_DecEnum;
                        return tmpPkt;

                    case 11:
                        tmpPkt = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ReqPermMode);
                        tmpPkt.Add(0x04);
                        tmpPkt.Add(0x3A);
                        tmpPkt.Add(0x12);
                        illegalPktType = MsgType.Charge_Status;
                        illegalpktname = EnumHelper.GetEnumDescription(illegalPktType, true);
                        paramValue1 = 0x3A12;
                        RPPMode = 0x04;
                        expectedDecodedEnum = MsgDecodedEnum.RPP_DecEnum;
                        return tmpPkt;

                    case 12:
                        tmpPkt = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SelDriveModeSpecVer);
                        // Sub-test 12 appends 0x10 twice and expects payload 0x02 and request
                        // parameter 0x10.
                        tmpPkt.Add(0x10);
                        tmpPkt.Add(0x10);
                        paramValue1 = 0x02;
                        paramValue2 = 0x10;
                        expectedDecodedEnum = MsgDecodedEnum.RequestedPowerEnum;
                        break;

                    case 13:
                        tmpPkt = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Cancel);
                        // The single appended byte is also the expected payload value.
                        tmpPkt.Add(0x55);
                        paramValue1 = 0x55;
                        expectedDecodedEnum = MsgDecodedEnum.CancelStackParams;
                        break;

                    case 14:
                        tmpPkt = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SpecialStatus);
                        // Same pattern as sub-test 13: appended byte 0x33 is the expected value.
                        tmpPkt.Add(0x33);
                        paramValue1 = 0x33;
                        expectedDecodedEnum = MsgDecodedEnum.SpecialStatusinfoEnum;
                        break;
                    case 15:
                        // Sub-test 15 has no expectations, like sub-test 2.
                        tmpPkt = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ECS);
                        break;
                }

                if (tmpPkt != null && tmpPkt.Count > 0)
                {
                    // The first byte of the packet is read as its message type.
                    illegalPktType = (MsgType)tmpPkt[0];
                    illegalpktname = EnumHelper.GetEnumDescription(illegalPktType, true);
                }
                else
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, MethodBase.GetCurrentMethod().Name + " : Unexpected Event");
                return tmpPkt;
            }
            catch (Exception ex)
            {
                // Logs the error and sends an empty packet.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, MethodBase.GetCurrentMethod().Name + ex.Message);
                return new List<byte>();
            }
        }
    }
}
