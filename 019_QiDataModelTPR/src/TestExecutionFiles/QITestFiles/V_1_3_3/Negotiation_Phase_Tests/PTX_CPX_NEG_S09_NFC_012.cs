/*
 * Runs and grades a GRQ/XCAP negotiation test with an NFC-A reference tag placed centred on the
 * BSUT together with the Qi coil. The test runs without any ESDF check. ExecuteTestcase asks the
 * operator to place the tag and coil, captures one session, and stores it as a QIvalidationhelper
 * for ValidateTest. ValidateSubTest then grades a chain: 10 or more EPT/ptxnfc packets, then a
 * GRQ/XCAP in place of GRQ/CAP, then an XCAP reply whose reserved bits, TPS, TDE and TDS are
 * checked. Results go to QITestResult objects, and the boolean returns stay false throughout.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// ValidateTest reads what ExecuteTestcase put into the inherited qIvalidationhelpers, so the
    /// two must run in that order on one instance.
    /// </summary>
    public class PTX_CPX_NEG_S09_NFC_012 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bReturn = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            // There is no capability gate here, so only the selection flag decides whether a
            // capture happens. An unselected case leaves the helper list empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Start Fresh case and measure
                //Start Test case
                ObjComm.StartTestCase_V_1_3(2, CoilType.QI_COIL, SectionID.section14, true, true, null);

                //Connect BSUT
                ObjComm.Pol_UserInteractions(TestAction.Connect, CoilType.BSUT);
                // Waits half a second after connecting, before the placement prompt is shown.
                ObjComm.WaitFor(500);

                //Place the coil with the NFC tag
                FWAppObj.FWHost.ShowMessage("Place the Coil along with NFC-A Reference Tag centered with coil on BSUT and click ok", FWAppObj.FWHost.AppDisplayName);
                // ShowMessage waits for the operator before placement is signalled. The placement
                // is reported for QI_COIL with false, rather than for the BSUT.
                ObjComm.Pol_UserInteractions(TestAction.ObjectPlacement, CoilType.QI_COIL, false);

                //wait for status
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
                //Check status and validatedata
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.subtest1, CoilType.QI_COIL));
            }
            // Reached whether or not the case was selected, so the service is stopped in both
            // cases.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return bReturn;
        }

        /// <summary>
        /// Grades only the first helper. An empty list becomes SKIPPED, unless the result is
        /// already ManualDeselected, which nothing in this class sets.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bReturn = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bReturn = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the current overall result after ValidateSubTest has added its
                // subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                if(testCase.TestResultObject.TestResult != TestResult.ManualDeselected)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return bReturn;
        }

        /// <summary>
        /// Creates seven subtest records with indexes 0 to 6 and adds only those its path reaches.
        /// For example, 15 EPT packets followed by a GRQ/XCAP and a non-XCAP reply adds subtest2,
        /// subtest3 marked FAIL, and subtest1. A thrown exception is logged, and the records
        /// already added are kept.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bReturn = false;

            try
            {
                QITestResult subtest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Send sequence of 10 EPT/ptxnfc data packets before SIG data packet", 0);
                QITestResult subtest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Replace GRQ/CAP with GRQ/XCAP", 1);
                QITestResult subtest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response for GRQ/XCAP", 2);
                QITestResult subtest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reserved bits in XCAP", 3);
                QITestResult subtest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TPS in XCAP", 4);
                QITestResult subtest6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TDE in XCAP", 5);
                QITestResult subtest7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TDS in XCAP", 6);

                // Only qiMsg packets whose first element equals 14 count toward the sequence.
                List<QIMsg> lstEPTpackets = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.qiMsg && x.iMsgElements[0]?.ParamValue == 14);

                // Zero matches skips both branches, so subtest1 keeps its constructed result and
                // the PASS check below routes it.
                if (lstEPTpackets.Count > 0)
                {
                    // Ten is the inclusive minimum: 10 packets gives PASS, 9 gives SKIPPED. The
                    // PASS text uses the first matching packet's start time.
                    if (lstEPTpackets.Count >= 10)
                    {
                        subtest1.UpdateTestResult(TestResult.PASS);
                        subtest1.UpdateTestDesc($"Tester sent {lstEPTpackets.Count} EPT/ptxnfc packets before SS packet at " + StaticHelpers.FormatTime(lstEPTpackets.First().dStartTime, Units.MILLI));
                    }
                    else
                    {
                        subtest1.UpdateTestResult(TestResult.SKIPPED);
                        subtest1.UpdateTestDesc($"BSUT didn't sent ping after {lstEPTpackets.Count} EPT/ptxnfc packets, tester could not send 10 EPT packets");
                    }
                }

                // Both a non-PASS subtest1 and the SKIPPED one from 1 to 9 packets fall to the
                // else below, where the description is replaced with the general failure text.
                if (subtest1.TestResult == TestResult.PASS)
                {
                    //GRQ/CAP?
                    QIMsg spingpckt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.iMsg && x.iMsgElements[0].ParamValue == 49);//id49 = PingCAP
                    // A GRQ/CAP found anywhere in the capture stops grading, with subtest2 SKIPPED
                    // and no XCAP checks.
                    if (spingpckt == null)
                    {
                        //for replaced packetss id50 =PingXCAP
                        QIMsg spingxpckt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.iMsg && x.iMsgElements[0].ParamValue == 50);
                        if (spingxpckt != null)
                        {
                            //GRQ/CAP is replaced at this instant
                            subtest2.UpdateTestResult(TestResult.PASS);
                            subtest2.UpdateTestDesc($"GRQ/CAP is replaced with GRQ/XCAP");
                            // subtest2 is recorded before the reply lookup, so it survives a
                            // failure in the later steps.
                            qITest.AddTest(subtest2);


                            //Tester sent GRQ/XCAP packet at 
                            subtest3.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + StaticHelpers.FormatTime(spingxpckt.dStartTime, Units.MILLI));
                            //After XCAP what BSUT telling?
                            QIMsg spingxresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, spingxpckt, MsgDecodedEnum.ptxnfc);

                            // Three outcomes follow the reply search. An XCAP reply gives PASS
                            // plus field checks, another reply type gives FAIL, and no reply gives
                            // SKIPPED.
                            if (spingxresponse != null)
                            {
                                // Subtests 4 to 7 are only added when the reply's type is
                                // Power_Transmitter_Extended_Capability.
                                if (spingxresponse.msgType == MsgType.Power_Transmitter_Extended_Capability)
                                {
                                    subtest3.UpdateTestResult(TestResult.PASS);
                                    subtest3.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + StaticHelpers.FormatTime(spingxresponse.dStartTime, Units.MILLI));
                                    //Reserved bits in XCAP packet?
                                    ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(subtest4, spingxresponse, 0, MsgDecodedEnum.hex, ByteInd.B0);
                                    // The reserved-bit check passes 0 with ByteInd.B0 and hex
                                    // decoding, and its outcome goes into subtest4.
                                    qITest.AddTest(subtest4);

                                    //TPS in XCAP packet?
                                    ObjComm.objhelper.VerifyXCAP(subtest5, spingxresponse, -1, 1, -1, -1);
                                    // VerifyXCAP is given -1 in three of the four trailing slots.
                                    // The TPS, TDE and TDS checks place 1 in the second, third and
                                    // fourth slot respectively.
                                    qITest.AddTest(subtest5);

                                    //TDE in XCAP packet?
                                    ObjComm.objhelper.VerifyXCAP(subtest6, spingxresponse, -1, -1, 1, -1);
                                    qITest.AddTest(subtest6);

                                    //TDS in XCAP packet?
                                    ObjComm.objhelper.VerifyXCAP(subtest7, spingxresponse, -1, -1, -1, 1);
                                    // With this test's tag in place, the TDS check passes 1, the
                                    // same value the TPS and TDE checks use.
                                    qITest.AddTest(subtest7);
                                }
                                else
                                {
                                    subtest3.UpdateTestResult(TestResult.FAIL);
                                    subtest3.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(spingxpckt.dStartTime, Units.MILLI));
                                }
                                // Both PASS and FAIL map subtest3 to the reply packet's index and
                                // its start and stop times.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(subtest3, spingxresponse.GlobalPktIndex, spingxresponse.dStartTime, spingxresponse.dStopTime);
                                qITest.AddTest(subtest3);
                            }
                            else
                            {
                                subtest3.UpdateTestResult(TestResult.SKIPPED);
                                subtest3.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(spingxpckt.dStartTime, Units.MILLI));
                                // With no reply, the GRQ/XCAP request packet provides the index
                                // and timing instead.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(subtest3, spingxpckt.GlobalPktIndex, spingxpckt.dStartTime, spingxpckt.dStopTime);
                                qITest.AddTest(subtest3);
                            }

                        }
                        else
                        {
                            //GRQ/XCAP fails to transmit
                            subtest3.UpdateTestResult(TestResult.SKIPPED);
                            // No GRQ/CAP and no GRQ/XCAP was seen, so only subtest3 and later
                            // subtest1 are recorded, and subtest2 is left out.
                            subtest3.UpdateTestDesc("Tester failed to send GRQ/XCAP packet");
                            qITest.AddTest(subtest3);
                        }
                    }
                    else
                    {
                        subtest2.UpdateTestResult(TestResult.SKIPPED);
                        // Find takes the earliest GRQ/CAP in the capture, so that packet's time
                        // and index are the ones reported.
                        subtest2.UpdateTestDesc("GRQ/CAP is observed at " + StaticHelpers.FormatTime(spingpckt.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(subtest2, spingpckt.GlobalPktIndex, spingpckt.dStartTime, spingpckt.dStopTime);
                        qITest.AddTest(subtest2);
                    }
                }
                else
                {
                    subtest1.UpdateTestDesc("Tester failed to send sequence of 10 EPT/ptxnfc packets before SS packet");
                    subtest1.UpdateTestResult(TestResult.SKIPPED);
                }

                // subtest1 is always added last on paths that reach this line.
                qITest.AddTest(subtest1);

            }
            catch (Exception err)
            {
                // A failure anywhere in grading is logged as CommError with the test id, and
                // bReturn remains false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CommError, testCase.TestId + " --> ValidateTest()" + err);
            }
            return bReturn;
        }

        /// <summary>
        /// Defines three ordered wait steps for waitforvalidMsgs: the tester's EPT/ptxnfc, its GRQ
        /// iMsg, and the BSUT's XCAP. The count of 3 passed to StatusMessage matches the three
        /// elements added.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusInfo = new List<StatusMessageElement>();
            StatusMessageElement eptpacket = new StatusMessageElement(MsgType.qiMsg, false, 1, MsgDecodedEnum.ptxnfc);
            eptpacket.strReceivedExpData = "Tester sent EPT/ptxnfc packet.";
            eptpacket.strNotreceivedExpData = "Tester yet to send EPT/ptxnfc packet!";
            lstStatusInfo.Add(eptpacket);

            StatusMessageElement gcapmsg = new StatusMessageElement(MsgType.iMsg, false, 2, MsgDecodedEnum.ptxnfc);
            gcapmsg.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            gcapmsg.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            lstStatusInfo.Add(gcapmsg);

            StatusMessageElement xcapmsg = new StatusMessageElement(MsgType.Power_Transmitter_Extended_Capability, false, 3, MsgDecodedEnum.ptxnfc);
            xcapmsg.strReceivedExpData = "BSUT sent XCAP packet.";
            xcapmsg.strNotreceivedExpData = "BSUT yet to send XCAP packet!";
            lstStatusInfo.Add(xcapmsg);

            return new StatusMessage(lstStatusInfo, 3);
        }

        /// <summary>
        /// Scans the phases in order and returns the first with 10 or more packets matching the
        /// EPT/ptxnfc filter, or null when none do or the list is empty.
        /// </summary>
        public QIPhaseControl finalEPTPhase(List<QIPhaseControl> qIPhaseControls)
        {
            QIPhaseControl qIPhase = null;
            foreach (var vars in qIPhaseControls)
            {
                if (vars.qIMsgs.FindAll(x => x.msgType == MsgType.qiMsg && x.iMsgElements[0]?.ParamValue == 14).Count >= 10)
                {
                    qIPhase = vars;
                    break;
                }
            }
            return qIPhase;
        }
    }
}
