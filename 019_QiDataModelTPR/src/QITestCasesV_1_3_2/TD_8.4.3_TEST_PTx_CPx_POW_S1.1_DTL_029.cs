/*
 * Runs one test case against the BSUT and then judges the Qi traffic that was captured.
 * ExecuteTestcase starts the service. When the test is selected, it decodes Illegal_PROP_5 into
 * packet bytes and starts the case on coil DC_64_76 in section S11. It then requests a detach and
 * an attach, waits for the watch list from AddStatusMsgs, and saves the capture in a
 * QIvalidationhelper. ValidateTest depends on that saved helper. It records results for the Power
 * Transfer phase, a PROP_58 packet, four searches for the RPP_1, CE_3, PROP_58 sequence, and the
 * response to each PROP_58 found.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Fulfils iTestCase. The caller sets testCase, calls ExecuteTestcase and then calls
    /// ValidateTest on the same object.
    /// </summary>
    class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_029 : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// The only state passed from execution to validation, holding one helper per selected run.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        /// <summary>
        /// Takes the comm object from GetTesterCommCfgObject and an empty helper list. Until a
        /// selected run adds a helper, ValidateTest reports FAIL.
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_029()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool blRet = false;

            // The service is started and later stopped whether or not the test is selected. Only a
            // selected test sends packets and stores a capture.
            ObjComm.Start_Service(testCase.TestId, null);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Bytes decoded from Illegal_PROP_5 become the packet list passed last to
                // StartTestCase_V_1_3.
                List<byte> bPackets = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Illegal_PROP_5, -1);
                CoilType tCoil = CoilType.DC_64_76;
                ObjComm.StartTestCase_V_1_3(3, tCoil, SectionID.S11, true, true, bPackets);

                //Generate Alert,Detach and Attach.
                ObjComm.Pol_UserInteractions(TestAction.Detach, tCoil, true, true);
                // Attach follows Detach, using the coil passed to StartTestCase_V_1_3.
                ObjComm.Pol_UserInteractions(TestAction.Attach, tCoil, true, true);

                // Blocks on the two-minute timing parameter while watching for the CE_3 and
                // PROP_58 elements that AddStatusMsgs lists.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Validation reads only the first element of this list, so repeated runs on one
                // instance do not change what is validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, tCoil));
            }

            ObjComm.Stop_Service(testCase.TestId, null);
            return blRet;
        }
        public bool ValidateTest()
        {
            bool blRet = false;
            // With no stored capture, the test result is set to FAIL and given a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload writes its sub-results into the result object passed here and
                // handles its own exceptions.
                blRet = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return blRet;
        }
        /// <summary>
        /// Creates result entries 1 to 4 and adds them to qITest stage by stage. A missing phase or
        /// a missing PROP_58 ends the checks after adding one FAIL entry. An exception is caught
        /// and logged, and whatever was already added to qITest remains.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blRet = false;
            try
            {

                QITestResult qIValidatePhase = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);
                QITestResult qIValidatePacket58 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Proprietary 0x58 Packet", 2);
                QITestResult qIValidateIndvPacketes = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                QITestResult qIValidatepropResp = new QITestResult("TD_8_4_3 : Verify Response of Proprietary 0x58 Packet", 4);
                //Get Power Transfer phase type
                QIPhaseControl qIPower_Transfer_Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TEST_CASE_PHASE);

                // Without a test-case phase in the capture, the phase FAIL entry is the only
                // result added.
                if (qIPower_Transfer_Phase != null)
                {
                    qIValidatePhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qIValidatePhase);
                    // The packet and sequence checks below depend on finding this PROP_58 in the
                    // phase.
                    QIMsg prop58packet = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPower_Transfer_Phase, MsgType.PROP_58, 1);
                    if (prop58packet != null)
                    {
                        qIValidatePacket58.UpdateTestResult(TestResult.PASS);
                        qIValidatePacket58.UpdateTestDesc("Tester sent Proprietary packet at " + StaticHelpers.FormatTime(prop58packet.dStartTime));
                        // Records the packet's global index and its start and stop times on the
                        // entry.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIValidatePacket58, prop58packet.GlobalPktIndex, prop58packet.dStartTime, prop58packet.dStopTime);
                        qITest.AddTest(qIValidatePacket58);

                        //tester sends RPP+1, CE and pro packets
                        List<MsgType> ls = new List<MsgType>() { MsgType.RPP_1, MsgType.CE_3, MsgType.PROP_58 };
                        List<MsgType> fail = null;
                        // Four passes, k = 0 to 3, each giving k to the sequence search and adding
                        // one sequence entry and one response entry, eight in total.
                        for (int k = 0; k < 4; k++)
                        {
                            List<QIMsg> msgs = ObjComm.objhelper.GetQImsgSequencefromList(qIPower_Transfer_Phase.qIMsgs, ls, out fail, k, true);
                            // Recreated on each pass so the entry already added for the previous
                            // pass keeps its result.
                            qIValidateIndvPacketes = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                            // A null msgs makes this comparison false, which leads to the FAIL
                            // branch whose text counts passes from 1. The pass with k = 0 reads
                            // "for 1 time."
                            if (msgs?.Count == ls.Count)
                            {
                                // RPP_1 must carry RP 0. Otherwise the decoded value appears in
                                // the FAIL description.
                                if (msgs[0].msgType == MsgType.RPP_1)
                                {
                                    QIMsgElement RP = ObjComm.objhelper.GetQIdecodedElement(msgs[0].iMsgElements, MsgDecodedEnum.RP);
                                    if (RP.ParamValue == 0)
                                    {
                                        qIValidateIndvPacketes.UpdateTestResult(TestResult.PASS);
                                        qIValidateIndvPacketes.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(msgs.First().dStartTime));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIValidateIndvPacketes, msgs.First().GlobalPktIndex, msgs.First().dStartTime, msgs.First().dStopTime);
                                    }
                                    else
                                    {
                                        qIValidateIndvPacketes.UpdateTestResult(TestResult.FAIL);
                                        qIValidateIndvPacketes.UpdateTestDesc("Tester sent RP/" + RP.DecodedVal.ToString() + " in the sequence, at " + StaticHelpers.FormatTime(msgs.First().dStartTime));
                                    }
                                }
                                // The fail list holds the message types the helper could not
                                // match. More than one entry fails the sequence. Otherwise a pass
                                // is recorded unless the RP check just above failed.
                                if (fail.Count > 1)
                                {
                                    qIValidateIndvPacketes.UpdateTestResult(TestResult.FAIL);
                                    qIValidateIndvPacketes.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP");
                                }
                                else if (qIValidateIndvPacketes.TestResult != TestResult.FAIL)
                                {
                                    qIValidateIndvPacketes.UpdateTestResult(TestResult.PASS);
                                    qIValidateIndvPacketes.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE PROP at " + StaticHelpers.FormatTime(msgs.First().dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIValidateIndvPacketes, msgs.First().GlobalPktIndex, msgs.First().dStartTime, msgs.First().dStopTime);
                                }

                                // The response check uses the PROP_58 from the matched sequence.
                                QIMsg tprop = msgs.Find(x => x.msgType == MsgType.PROP_58);
                                if (tprop != null)
                                {
                                    // Passes the phase messages, that PROP_58 and Resp_Timeout to
                                    // the response lookup.
                                    QIMsg prop58res = ObjComm.objhelper.GetQImessageResponse(qIPower_Transfer_Phase.qIMsgs, tprop, MsgDecodedEnum.Resp_Timeout);
                                    qIValidatepropResp = new QITestResult("TD_8_4_3 : Verify Response of Proprietary 0x58 Packet", 4);
                                    if (prop58res != null)
                                    {
                                        // ACK_00 or NAK_0A passes, and Timeout or FRAGMENT_08 is
                                        // left for manual verification. The description below
                                        // names whichever type came back.
                                        if (prop58res.msgType == MsgType.ACK_00 || prop58res.msgType == MsgType.NAK_0A)
                                            qIValidatepropResp.UpdateTestResult(TestResult.PASS);
                                        else if (prop58res.msgType == MsgType.Timeout || prop58res.msgType == MsgType.FRAGMENT_08)
                                            qIValidatepropResp.UpdateTestResult(TestResult.ManualVerify);
                                        qIValidatepropResp.UpdateTestDesc("BSUT generated " + prop58res.msgType.ToString() + " response for PROP packet at " + StaticHelpers.FormatTime(prop58res.dStartTime));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIValidatepropResp, prop58res.GlobalPktIndex, prop58res.dStartTime, prop58res.dStopTime);
                                    }
                                    else
                                    {
                                        // With no response found, the text reports the PROP_58
                                        // start time instead.
                                        qIValidatepropResp.UpdateTestResult(TestResult.FAIL);
                                        qIValidatepropResp.UpdateTestDesc("No Response is observed for PROP packet at " + StaticHelpers.FormatTime(tprop.dStartTime));
                                    }
                                }
                            }
                            else
                            {
                                qIValidateIndvPacketes.UpdateTestResult(TestResult.FAIL);
                                qIValidateIndvPacketes.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP for " + (k + 1) + " time.");
                            }
                            qITest.AddTest(qIValidateIndvPacketes);
                            qITest.AddTest(qIValidatepropResp);
                        }
                    }
                    else
                    {
                        qIValidatePacket58.UpdateTestResult(TestResult.FAIL);
                        qIValidatePacket58.UpdateTestDesc("Tester failed to send PROP packet.");
                        qITest.AddTest(qIValidatePacket58);
                    }
                }
                else
                {
                    qIValidatePhase.UpdateTestResult(TestResult.FAIL);
                    qIValidatePhase.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(qIValidatePhase);
                }

            }
            catch (Exception ex)
            {
                // Logs the test id together with the exception, and blRet is then returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return blRet;
        }
        /// <summary>
        /// Supplies the watch list for waitforvalidMsgs: CE_3 numbered 1 and PROP_58 numbered 2,
        /// each with messages for when it has and has not been received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst = new List<StatusMessageElement>();
            StatusMessageElement testerpingerReq = new StatusMessageElement(MsgType.CE_3, false, 1);
            testerpingerReq.strReceivedExpData = "Tester establishes Communication with BSUT.";
            testerpingerReq.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lst.Add(testerpingerReq);
            StatusMessageElement bsutResponse = new StatusMessageElement(MsgType.PROP_58, false, 2);
            bsutResponse.strReceivedExpData = "Tester sent Prop 0x58 data packet.";
            bsutResponse.strNotreceivedExpData = "Tester yet to send Prop 0x58, please adjust the coil!";
            lst.Add(bsutResponse);

            // The two elements and the count 2 are wrapped in the returned StatusMessage.
            return new StatusMessage(lst, 2);
        }
    }
}
