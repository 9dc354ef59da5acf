/*
 * Runs a Qi tester case in which the tester, on coil B, inserts proprietary 0x18 packets of type
 * PROP_1n during power transfer, and then grades the captured traffic. ExecuteTestcase takes its
 * packet bytes from the enum decode for this case and starts the session. It then has the operator
 * swap coils, waits for the PP and PROP_1n messages from AddStatusMsgs, and stores the capture as
 * one QIvalidationhelper. ValidateTest reads the first stored capture and locates the
 * power-transfer phase, then a power-control phase searched from that phase's index, then the
 * first proprietary packet there. It finishes with four rounds checking the RP/0, PP, PROP
 * sequence and the base station's response to each.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// ExecuteTestcase fills qIvalidationhelpers and ValidateTest reads it, so both must run on the
    /// same instance and in that order.
    /// </summary>
    class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_023 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_023()
        {
            // The tester configuration is fetched once and shared by execution and validation,
            // which both call objhelper through it.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bReturn = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected case opens and closes the service without storing a capture.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The empty list made here is replaced by the bytes EnumDecodeV_1_3 returns for
                // this case. Those bytes become the packet data handed to StartTestCase_V_1_3.
                List<Byte> WPC = new List<Byte>();
                WPC = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_023);
          
                CoilType coilType = CoilType.CoilB;

                ObjComm.StartTestCase_V_1_3(3, coilType, SectionID.Q_Identification, true, true, WPC, false, -1, true, 0, false, false, -1);
                // The operator removes and replaces coil C and then places coil B, the coil the
                // test started with, before the wait for messages.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Place, CoilType.CoilC, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place, coilType, true, true, false);

                ///  Waiting for specific messages
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // fill step validation details
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unknown, coilType));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);

            return bReturn;
        }
        public bool ValidateTest()
        {
            bool bReturn = false;
            // No stored capture means execution did not record anything, and the case fails with a
            // re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured set is graded. The current TestResult of the case's
                // result object is passed back through UpdateTestResult after the sub-results are
                // added.
                bReturn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bReturn;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bReturn = false;
            QITestResult qITestCase = null, qiPropPKt = null, qiSeq = null, qiResponse = null;
            QIPhaseControl analysephase = null, analysephase1 = null;
            QIMsg qIMsg = null;
            QIMsgElement qIMsgElement = null;
            List<MsgType> taggedcntrlpkts = null, errorcntrlpkts = null; int count = 0;
            List<QIMsg> qIMsgs = null;
            
            try
            {
                // The step numbers 1 to 4 order the report. The sequence and response objects are
                // made again inside the loop for each round.
                qITestCase = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);
                qiPropPKt = new QITestResult("TD_8_4_3 : Verify Proprietary 0x18 Packet", 2);
                qiSeq = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                qiResponse = new QITestResult("TD_8_4_3 : Verify Response of Proprietary 0x18 Packet", 4);
                // The power-transfer phase is found first. The power-control phase is then
                // searched using that phase's index, and the first PROP_1n packet in the
                // power-control phase is the one reported in step 2.
                analysephase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                if (analysephase != null)
                {
                    qITestCase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestCase);
                    analysephase1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_Control, analysephase.index);
                    if (analysephase1 != null)
                    {
                        qIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(analysephase1, MsgType.PROP_1n, 1);
                        if (qIMsg != null)
                        {
                            qiPropPKt.UpdateTestResult(TestResult.PASS);
                            qiPropPKt.UpdateTestDesc("Tester sent Proprietary packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiPropPKt, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                            qITest.AddTest(qiPropPKt);

                            // Each round asks for a control packet, a PP packet and a PROP_1n
                            // packet in that order, with count selecting the occurrence. The
                            // search runs over the power-transfer phase's messages, not the
                            // power-control phase's.
                            taggedcntrlpkts = new List<MsgType>() { MsgType.CTL_PCC, MsgType.PP, MsgType.PROP_1n };
                            errorcntrlpkts = null; count = 0;
                            for (; count < 4; count++)
                            {
                                qIMsgs = ObjComm.objhelper.GetQImsgSequencefromList(analysephase.qIMsgs, taggedcntrlpkts, out errorcntrlpkts, count);
                                // Every round gets a fresh sequence result with the same label, so
                                // the rounds differ in the report only by their order.
                                qiSeq = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                                // All three tagged packets must come back for the round to be
                                // checked. A null or shorter list fails the sequence step.
                                if (qIMsgs?.Count == taggedcntrlpkts.Count)
                                {
                                    if (qIMsgs[0].msgType == MsgType.CTL_PCC)
                                    {
                                        qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgs[0].iMsgElements, MsgDecodedEnum.CTL_dec);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiSeq, qIMsgs[0].GlobalPktIndex, qIMsgs[0].dStartTime, qIMsgs[0].dStopTime);
                                        // RP/0 is expected ahead of the packet; any other value
                                        // fails the step, and that FAIL stays through the
                                        // error-count check below, as a PASS does not replace it.
                                        if (qIMsgElement.ParamValue == 0)
                                        {
                                            qiSeq.UpdateTestResult(TestResult.PASS);
                                            qiSeq.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(qIMsgs.First().dStartTime, Units.SECONDS));
                                        }
                                        else
                                        {
                                            qiSeq.UpdateTestResult(TestResult.FAIL);
                                            qiSeq.UpdateTestDesc("Tester sent RP/" + qIMsgElement.DecodedVal.ToString() + " in the sequence, at " + StaticHelpers.FormatTime(qIMsgs.First().dStartTime, Units.SECONDS));
                                        }
                                    }

                                    // errorcntrlpkts comes from the sequence search. One entry
                                    // still passes, and two or more fail the step; for example, a
                                    // count of 2 fails.
                                    if (errorcntrlpkts.Count > 1)
                                    {
                                        qiSeq.UpdateTestResult(TestResult.FAIL);
                                        qiSeq.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP");
                                    }
                                    else
                                    {
                                        qiSeq.UpdateTestResult(TestResult.PASS);
                                        qiSeq.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE PROP at " + StaticHelpers.FormatTime(qIMsgs.First().dStartTime, Units.SECONDS));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiSeq, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStopTime);
                                    }

                                    // The PROP_1n packet found in this round's sequence is the one
                                    // whose response is graded.
                                    qIMsg = qIMsgs.Find(x => x.msgType == MsgType.PROP_1n);
                                    if (qIMsg != null)
                                    {
                                        qiResponse = new QITestResult("TD_8_4_3 : Verify Response of Proprietary 0x18 Packet", 4);
                                        // FC_ACK or LD_ON_STATUS passes and LD_ACK or AC_MISSING
                                        // gives a warning. Any other response type leaves the
                                        // result unchanged but still records its type and time.
                                        if(ObjComm.objhelper.GetQImessageResponse(analysephase.qIMsgs, qIMsg) is QIMsg qIMsg1)
                                        {
                                            if (qIMsg1.msgType == MsgType.FC_ACK || qIMsg1.msgType == MsgType.LD_ON_STATUS)
                                                qiResponse.UpdateTestResult(TestResult.PASS);
                                            else if (qIMsg1.msgType == MsgType.LD_ACK || qIMsg1.msgType == MsgType.AC_MISSING)
                                                qiResponse.UpdateTestResult(TestResult.Warning);
                                            qiResponse.UpdateTestDesc("BSUT generated " + qIMsg1.msgType.ToString() + " response for PROP packet at " + StaticHelpers.FormatTime(qIMsg1.dStartTime, Units.SECONDS));
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiResponse, qIMsg1.GlobalPktIndex, qIMsg1.dStartTime, qIMsg1.dStopTime);
                                        }
                                        else
                                        {
                                            qiResponse.UpdateTestResult(TestResult.FAIL);
                                            qiResponse.UpdateTestDesc("No Response is observed for PROP packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS));
                                        }
                                    }
                                }
                                else
                                {
                                    // The round number is written as a plain numeral, so loop
                                    // index 2 produces "for 3 time."
                                    qiSeq.UpdateTestResult(TestResult.FAIL);
                                    qiSeq.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP for " + (count + 1).ToString() + " time.");
                                }
                                qITest.AddTest(qiSeq);
                                qITest.AddTest(qiResponse);
                            }

                           
                        }
                        else
                        {
                            // A power-control phase was found but held no PROP_1n packet, so step
                            // 2 fails and no rounds run.
                            qiPropPKt.UpdateTestResult(TestResult.FAIL);
                            qiPropPKt.UpdateTestDesc("Tester failed to send PROP packet.");
                            qITest.AddTest(qiPropPKt);
                        }
                    }
                    else
                    {
                        // No power-control phase followed the power-transfer phase, which is also
                        // reported as a failed step 2.
                        qiPropPKt.UpdateTestResult(TestResult.FAIL);
                        qiPropPKt.UpdateTestDesc("Tester failed to send Proprietary packet.");
                        qITest.AddTest(qiPropPKt);
                    }
                }
                else
                {
                    // Without a power-transfer phase only step 1 is reported, as failed.
                    qITestCase.UpdateTestResult(TestResult.FAIL);
                    qITestCase.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(qITestCase);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id, and any sub-results added before the
                // exception remain on the result object.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex?.ToString());
            }
            return bReturn;
        }
        /// <summary>
        /// Lists the two messages the wait step watches for, PP and then PROP_1n, each with the
        /// operator text shown when it is received or still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatmsgs = new List<StatusMessageElement>();

            StatusMessageElement sme0 = new StatusMessageElement(MsgType.PP, false, 1);
            sme0.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sme0.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lststatmsgs.Add(sme0);

            StatusMessageElement sme1 = new StatusMessageElement(MsgType.PROP_1n, false, 2);
            sme1.strReceivedExpData = "Tester sent Prop 0x18 data packet.";
            sme1.strNotreceivedExpData = "Tester yet to send Prop 0x18, please adjust the coil!";
            lststatmsgs.Add(sme1);

            return new StatusMessage(lststatmsgs);
        }
    }
}
