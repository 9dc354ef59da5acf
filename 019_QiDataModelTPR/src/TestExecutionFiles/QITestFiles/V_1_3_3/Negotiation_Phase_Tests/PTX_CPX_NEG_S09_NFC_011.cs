/*
 * Runs and grades a negotiation test for transmitters with NFC object protection. ExecuteTestcase
 * captures a session only when the project's ESDF reports NFC support, and stores it as one
 * QIvalidationhelper. ValidateTest then grades that capture through ValidateSubTest as a chain of
 * stages. At least 10 EPT/ptxnfc packets must appear first, then no GRQ/CAP and a GRQ/XCAP
 * instead, then an XCAP reply whose fields are checked. Each stage runs only when the one before
 * it succeeded. Every outcome is written to QITestResult objects, and the boolean returns stay
 * false on every path.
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
    /// ExecuteTestcase fills the inherited qIvalidationhelpers list and ValidateTest reads it, so
    /// both must be called in that order on the same instance.
    /// </summary>
    public class PTX_CPX_NEG_S09_NFC_011 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bReturn = false;
            // Start_Service and Stop_Service bracket the run under the test id, and the stop call
            // is reached on both the supported and the unsupported branch.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            // The lookup must succeed and also yield true, so an ESDF with no NFC entry is handled
            // like one that says false and goes to the ManualDeselected branch.
            if (AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.NFCSupport, out bool nfcSupport) && nfcSupport)
            {
                // An unselected case captures nothing and leaves qIvalidationhelpers empty, which
                // ValidateTest later turns into SKIPPED.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    //Start Fresh case and measure
                    //Start Test case
                    ObjComm.StartTestCase_V_1_3(2, CoilType.QI_COIL, SectionID.section14, true, true, null);

                    //Connect BSUT
                    ObjComm.Pol_UserInteractions(TestAction.Connect, CoilType.BSUT);
                    ObjComm.WaitFor(500);

                    //Object placement
                    ObjComm.Pol_UserInteractions(TestAction.ObjectPlacement, CoilType.BSUT);

                    //wait for status
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
                    //Check status and validatedata
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.subtest1, CoilType.QI_COIL));
                }
            }
            else
            {
                // ManualDeselected is the value ValidateTest checks, so that a PTx without NFC
                // support keeps this verdict and is not overwritten with SKIPPED.
                testCase.TestResultObject.UpdateTestResult(TestResult.ManualDeselected);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection");
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return bReturn;
        }

        /// <summary>
        /// Only the first captured helper is graded. Without a capture the result becomes SKIPPED,
        /// unless ExecuteTestcase already marked it ManualDeselected.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bReturn = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bReturn = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result TestResultObject already holds, once ValidateSubTest has
                // added its subtests to it.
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
        /// Builds seven subtest records indexed 0 to 6 and adds to qITest only those its path
        /// reaches. A run with 12 EPT packets, no GRQ/CAP and an XCAP reply adds all seven. A run
        /// where GRQ/CAP is still seen adds only subtests 1 and 2. If an exception is thrown, the
        /// records added before it stay in qITest.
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

                // Only qiMsg packets whose first element equals 14 are counted as EPT/ptxnfc
                // packets.
                List<QIMsg> lstEPTpackets = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.qiMsg && x.iMsgElements[0]?.ParamValue == 14);

                // With zero matching packets neither branch below runs, so subtest1 keeps the
                // result it was built with, and the PASS check further down decides its path.
                if (lstEPTpackets.Count > 0)
                {
                    // The threshold is inclusive: exactly 10 packets passes and 9 gives SKIPPED.
                    // The message reports the count and the start time of the first matching
                    // packet.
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

                // A subtest1 that was SKIPPED with 1 to 9 packets also reaches the else below,
                // which replaces its count-specific description with the general "failed to send"
                // text.
                if(subtest1.TestResult == TestResult.PASS)
                {
                    //GRQ/CAP?
                    QIMsg spingpckt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.iMsg && x.iMsgElements[0].ParamValue == 49);//id49 = PingCAP
                    // Any GRQ/CAP in the capture means the request was not replaced. Grading then
                    // ends with subtest2 SKIPPED, and no XCAP checks are made.
                    if (spingpckt == null)
                    {
                        //for replaced packetss id50 =PingXCAP
                        QIMsg spingxpckt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.iMsg && x.iMsgElements[0].ParamValue == 50);
                        if (spingxpckt != null)
                        {
                            //GRQ/CAP is replaced at this instant
                            subtest2.UpdateTestResult(TestResult.PASS);
                            subtest2.UpdateTestDesc($"GRQ/CAP is replaced with GRQ/XCAP");
                            // subtest2 is added at once, so it stays recorded even if a later step
                            // throws.
                            qITest.AddTest(subtest2);


                            //Tester sent GRQ/XCAP packet at 
                            subtest3.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + StaticHelpers.FormatTime(spingxpckt.dStartTime, Units.MILLI));
                            //After XCAP what BSUT telling?
                            QIMsg spingxresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, spingxpckt, MsgDecodedEnum.ptxnfc);

                            // The reply is found in the same capture with ptxnfc decoding. No
                            // reply gives SKIPPED tied to the request's timing, and a reply of
                            // another type gives FAIL.
                            if (spingxresponse != null)
                            {
                                // Only a reply of type Power_Transmitter_Extended_Capability
                                // unlocks the field checks, so subtests 4 to 7 are added on this
                                // branch alone.
                                if (spingxresponse.msgType == MsgType.Power_Transmitter_Extended_Capability)
                                {
                                    subtest3.UpdateTestResult(TestResult.PASS);
                                    subtest3.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + StaticHelpers.FormatTime(spingxresponse.dStartTime,Units.MILLI));
                                    //Reserved bits in XCAP packet?
                                    ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(subtest4, spingxresponse, 0, MsgDecodedEnum.hex, ByteInd.B0);
                                    // The byte check receives 0, hex decoding and ByteInd.B0, and
                                    // writes its verdict into subtest4 before it is added.
                                    qITest.AddTest(subtest4);

                                    //TPS in XCAP packet?
                                    ObjComm.objhelper.VerifyXCAP(subtest5, spingxresponse, -1, 1, -1, -1);
                                    // Each VerifyXCAP call passes -1 in three of its four trailing
                                    // slots. Subtests 5, 6 and 7 fill the second, third and fourth
                                    // slot, with 1, 1 and 0 respectively.
                                    qITest.AddTest(subtest5);

                                    //TDE in XCAP packet?
                                    ObjComm.objhelper.VerifyXCAP(subtest6, spingxresponse, -1, -1, 1, -1);
                                    qITest.AddTest(subtest6);

                                    //TDS in XCAP packet?
                                    ObjComm.objhelper.VerifyXCAP(subtest7, spingxresponse, -1, -1, -1, 0);
                                    // This TDS check passes 0 in its slot, while the TPS and TDE
                                    // checks pass 1.
                                    qITest.AddTest(subtest7);
                                }
                                else
                                {
                                    subtest3.UpdateTestResult(TestResult.FAIL);
                                    subtest3.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(spingxpckt.dStartTime, Units.MILLI));
                                }
                                // In both the PASS and the FAIL case, subtest3 is mapped to the
                                // reply packet's index and timing, so the report points at the
                                // reply rather than at the GRQ/XCAP.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(subtest3, spingxresponse.GlobalPktIndex, spingxresponse.dStartTime , spingxresponse.dStopTime);
                                qITest.AddTest(subtest3);
                            }
                            else
                            {
                                subtest3.UpdateTestResult(TestResult.SKIPPED);
                                subtest3.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(spingxpckt.dStartTime, Units.MILLI));
                                // With no reply to point at, the GRQ/XCAP request packet supplies
                                // the index and timing.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(subtest3, spingxpckt.GlobalPktIndex, spingxpckt.dStartTime, spingxpckt.dStopTime);
                                qITest.AddTest(subtest3);
                            }

                        }
                        else
                        {
                            //GRQ/XCAP fails to transmit
                            subtest3.UpdateTestResult(TestResult.SKIPPED);
                            // Reached when neither GRQ/CAP nor GRQ/XCAP was found. subtest2 is not
                            // added to qITest on this path.
                            subtest3.UpdateTestDesc("Tester failed to send GRQ/XCAP packet");
                            qITest.AddTest(subtest3);
                        }
                    }
                    else
                    {
                        subtest2.UpdateTestResult(TestResult.SKIPPED);
                        // Find returns the first GRQ/CAP in capture order, so the time and index
                        // reported are those of its earliest occurrence.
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

                // subtest1 is added last on every path that gets here, after any later-stage
                // subtests.
                qITest.AddTest(subtest1);

            }
            catch (Exception err)
            {
                // The exception is logged as CommError with the test id. bReturn stays false, and
                // qITest keeps the subtests added before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CommError, testCase.TestId + " --> ValidateTest()" + err);
            }
            return bReturn;
        }

        /// <summary>
        /// Lists the three steps waitforvalidMsgs waits for, numbered 1 to 3 in order: the tester's
        /// EPT/ptxnfc packet, its GRQ iMsg, and the BSUT's XCAP. The 3 given to StatusMessage
        /// equals the number of elements.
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
        /// Returns the first phase in list order that holds at least 10 packets matching the same
        /// EPT/ptxnfc filter as ValidateSubTest. An empty list, or one where no phase qualifies,
        /// yields null.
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
