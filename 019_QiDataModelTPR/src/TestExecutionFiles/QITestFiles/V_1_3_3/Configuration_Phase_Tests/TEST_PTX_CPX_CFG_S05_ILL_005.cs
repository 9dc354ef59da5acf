/*
 * Checks how the base under test reacts when the tester sends a FOD status packet during the
 * identification and configuration phase, using captured traffic. ExecuteTestcase starts the
 * service, requests a detach and then an attach, waits for the configuration packet and FOD status
 * packet listed by AddStatusMsgs, and keeps the captured messages in a validation helper.
 * ValidateTest gives that helper to ValidateSubTest, which finds the configuration phase, the FOD
 * packet inside it and the configuration packet in the earlier power phase. It then records the
 * FOD value and order, T_terminate, and the configuration packet check as up to three sub-results.
 */
using AppFrameWork;
using Newtonsoft.Json;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S05_ILL_005 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            //nothing
        }

        public override bool PreValidationCheck()
        {

            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool testexecStatus = false;
            // Matched by Stop_Service with the same test id, which runs even when the case is not
            // selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // An unselected case adds no helper, so ValidateTest later marks the result Invalid.
            if (testCase.TestResultObject.m_IsSelected)
            {
                var QIAdditionalTCs = new List<byte>();
                // The byte list decoded from the FOD attach entry is passed to StartTestCase_V_1_3
                // for this run.
                QIAdditionalTCs = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FOD_0x22_attach, -1);
                //Create an entry in result
                ObjComm.StartTestCase_V_1_3(17, CoilType.BaseUnderTest, SectionID.COIL_BASE_0x009, false, true, QIAdditionalTCs, false, -1, true, default(byte), false, false, -1,QISpecVersion.V_1_3);
                // Detach is requested before attach, so the awaited messages follow a new attach
                // of the base under test.
                ObjComm.Pol_UserInteractions(TestAction.Detach, CoilType.BaseUnderTest, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Attach, CoilType.BaseUnderTest, true, true);
                // Waits with the one-minute timing value for the configuration and FOD status
                // packets named in AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //fill the helpers
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoSubtest, CoilType.BaseUnderTest));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return testexecStatus;
        }

        public override bool ValidateTest()
        {
            bool bResult = false;
            // Only the first helper is checked; each selected run adds one.
            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result after the sub-results from ValidateSubTest have
                // been attached.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bResult;
        }

        /// <summary>
        /// Walks configuration phase, then FOD packet in it, then the power phase before it, then
        /// the configuration packet there; each step needs the previous result. A missing step
        /// records one Invalid sub-result and stops. Only the full path adds t1, t2 and t3 in
        /// order.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult t1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FOD/qf packet", 1);
                QITestResult t2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult t3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);
                // When this is null, the last else branch checks instead how the capture ended,
                // using the FOD status message length.
                QIPhaseControl CFGphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 1, MsgType.Unknown);
                if (CFGphase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CFGphase, MsgType.FOD_Status, 1);
                    if (Illegal_pkt != null)
                    {
                        // The lookup runs back from the configuration phase index, so the
                        // configuration packet comes from the power phase just before it.
                        QIPhaseControl PowerPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type._Power, CFGphase.index);
                        if (PowerPhase != null)
                        {
                            QIMsg Configpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerPhase, MsgType.ConfigurationPowerControl, 1);
                            if (Configpkt != null)
                            {
                                QIMsgElement decodedFodVal = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.FOD_support_data);
                                // Unlike the request packets, this compares ParamValue, not
                                // DecodedVal. A missing element makes the comparison false, so t1
                                // goes Invalid with no value in its text.
                                if (decodedFodVal?.ParamValue == 0x39)
                                {
                                    t1.UpdateTestResult(TestResult.PASS);
                                    t1.UpdateTestDesc("Tester sent FOD data packet with support data as " + decodedFodVal.ParamValue.ToString("X"));
                                }
                                else
                                {
                                    t1.UpdateTestResult(TestResult.Invalid);
                                    t1.UpdateTestDesc("Tester sent FOD data packet with support data as" + decodedFodVal?.ParamValue.ToString("X") + ", expected is 39");
                                }

                                QIMsg ImemediateMsg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, Configpkt, true);
                                // This order check keeps a failed value result on t1, so the final
                                // t1 result depends on the value and the packet order.
                                if (ImemediateMsg?.msgType == Illegal_pkt.msgType)
                                {
                                    // Trace: support data 0x39 with the FOD packet right after the
                                    // configuration packet keeps PASS and swaps in the order text.
                                    // Any other value with the right order stays Invalid with the
                                    // value text.
                                    if (t1.TestResult == TestResult.PASS)
                                    {
                                        t1.UpdateTestResult(TestResult.PASS);
                                        t1.UpdateTestDesc("FOD packet is send next immediate to CFG packet");
                                    }
                                    qITest.AddTest(t1, true);
                                    // Only reached when the order matched, so ImemediateMsg is not
                                    // null when its index and timing are mapped to t1.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(t1, ImemediateMsg.GlobalPktIndex, ImemediateMsg.dStartTime, ImemediateMsg.dStopTime);
                                }
                                else
                                {
                                    // A wrong order overrides a passing value, leaving t1 Invalid
                                    // and unmapped.
                                    t1.UpdateTestResult(TestResult.Invalid);
                                    t1.UpdateTestDesc("FOD packet is not send next immediate to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(t1, true);
                                }

                                //T_terminate
                                AssersionMsg nextCoilassertionmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CoilControlID && x.dStartTime > Illegal_pkt.dStartTime);
                                // Find returns the first coil control assertion, in list order,
                                // starting after the FOD packet, and T_terminate is measured from
                                // coil voltage. If there is none, the first later CmdControlId
                                // message among the decoded messages is used.
                                if (nextCoilassertionmsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(t2, nextCoilassertionmsg, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    QIMsg nextCoilassertionmsg1 = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.CmdControlId && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (nextCoilassertionmsg1 != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(t2, nextCoilassertionmsg1, Illegal_pkt, testCase.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // With no marker after the FOD packet, t2 fails without a
                                        // measurement.
                                        t2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        t2.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                qITest.AddTest(t2, true);
                                // t3 depends only on the configuration packet, not on the t1 or t2
                                // outcome.
                                ObjComm.objhelper.VerifyConfigurationPacket(t3, Configpkt);
                                qITest.AddTest(t3, true);

                            }
                            else
                            {
                                // Only t3 is added here; t1 and t2 never reach qITest.
                                t3.UpdateTestResult(TestResult.Invalid);
                                t3.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(t3, true);
                            }

                        }
                        else
                        {
                            // No power phase before the configuration phase leaves no
                            // configuration packet to look up, so t3 carries the outcome.
                            t3.UpdateTestResult(TestResult.Invalid);
                            t3.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(t3, true);
                        }
                    }
                    else
                    {
                        // Only t1 is recorded on this branch; the rest of the checks are skipped.
                        t1.UpdateTestResult(TestResult.Invalid);
                        t1.UpdateTestDesc("Tester unable to send FOD/qf data packet");
                        qITest.AddTest(t1, true);
                    }
                }
                else
                {
                    // With no configuration phase, ValidateIllegalPacketsTermination judges t1
                    // from the helper and the FOD status message length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(t1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.FOD_Status));
                    qITest.AddTest(t1, true);
                }
            }
            catch (Exception ex)
            {
                // Sub-results attached before the exception remain; the exception text goes to the
                // runtime debug log with the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Runtime, testCase.TestId + "--> ValidateTest()" + ex?.ToString());
            }
            return result;
        }

        /// <summary>
        /// Lists the configuration packet, numbered 1, and the FOD status packet, numbered 2, for
        /// the wait in ExecuteTestcase. Each has a message for when it has been seen and one for
        /// when it has not. The StatusMessage count of 2 matches the list.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMgsLst = new List<StatusMessageElement>();
            var stmelespecReq = new StatusMessageElement(MsgType.ConfigurationPowerControl, false, 1, MsgDecodedEnum.GenericResponseCodeDataPkt);
            stmelespecReq.strReceivedExpData = "Tester sent Configuration packet.";
            stmelespecReq.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            statusMgsLst.Add(stmelespecReq);
            var stmelspStatcpk = new StatusMessageElement(MsgType.FOD_Status, false, 2, MsgDecodedEnum.GenericResponseCodeDataPkt);
            stmelspStatcpk.strReceivedExpData = "Tester sent FOD status data packet.";
            stmelspStatcpk.strNotreceivedExpData = "Tester yet to send FOD status data packet, please adjust the coil!";
            statusMgsLst.Add(stmelspStatcpk);
            return new StatusMessage(statusMgsLst, 2);
        }
    }
}
