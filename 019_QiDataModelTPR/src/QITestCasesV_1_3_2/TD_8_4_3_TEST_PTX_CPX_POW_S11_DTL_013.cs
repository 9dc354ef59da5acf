/*
 * Runs one compliance check in two steps. ExecuteTestcase starts the tester service, asks the
 * tester to send a payload led by byte 0x36 while a PowerAmp coil is used, waits for status
 * messages, and stores the captured messages in a validation helper. ValidateTest then reads the
 * first stored helper. It finds the power transfer phase that holds an even ADT/3 packet and adds
 * child results to the case result: the phase, the first such packet, and four rounds that each
 * check an RP, CC, ADT/3e sequence and the response the BSUT gives to that ADT packet.
 * ExecuteTestcase must run first, because only it fills qIvalidationhelpers.
 */
using AppFrameWork;
using TelbeTix;
using TelroTra;
using PacketModuleLib;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Both public entry points read TestId and TestResultObject from testCase, so the caller must
    /// assign testCase before calling either one; its backing field starts as null.
    /// </summary>
    internal class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_013 : iTestCase
    {
        #region Properties

        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;


        /// <summary>
        /// ExecuteTestcase adds one helper to this list on each run where the case is selected, and
        /// ValidateTest reads only element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// List of msgs 
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        /// <summary>
        /// Holds the bytes the helper builds for the id 0x36, without the leading id byte. Each
        /// selected run overwrites it.
        /// </summary>
        private List<byte> payload = new List<byte>();
        #endregion


        #region Methods

        /// <summary>
        /// Takes the tester communication object from its static getter. It also creates an empty
        /// helper list, so ValidateTest can test Count without checking for null.
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_013()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run even when the case is not selected. In
        /// that case nothing is captured, and ValidateTest later reports ErrorFindings.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            ObjComm.Start_Service(testCase.TestId, null);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // If the helper returns bytes P, playload becomes [0x36, P...]. The payload field
                // keeps P alone.
                payload = ObjComm.objhelper.UpdatePayload(0x36);
                List<byte> playload = new List<byte> { 0x36 };
                playload.AddRange(payload);

                CoilType coilType = CoilType.PowerAmp;

                // The same coilType value is used here, in the AdjustCoil prompt, and in the
                // stored helper, so all three agree.
                ObjComm.StartTestCase_V_1_3(3, coilType, SectionID.CPX_POW_V1_3, true, true, playload);
                // Request Tester to start sending ADT/36
                ObjComm.Pol_UserInteractions(TestAction.RequestTester, CoilType.Default);

                // Request Coil to be placed to start communication and start QI Protocol
                ObjComm.Pol_UserInteractions(TestAction.AdjustCoil, coilType);

                // 2 min delay for interrogation
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Takes the messages gathered during the wait and tags them with the DataRcvWindw
                // subtest and the coil type. ValidateTest later inspects this helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DataRcvWindw, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return retValue;
        }


        /// <summary>
        /// Delegates to the overload with the case's own result object as parent. It then passes
        /// that object's current TestResult back through UpdateTestResult after the children are
        /// added.
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;

            if (qIvalidationhelpers.Count > 0)
            {
                retValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase was not run or the case was not selected, since the
                // helper list is empty in both situations.
                testCase.TestResultObject.UpdateTestResult(TestResult.ErrorFindings);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, verify setup and re-run");
            }

            return retValue;
        }

        /// <summary>
        /// FWM would verify that the proper response is sent to each of the control packets. 
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retValue = false;
            try
            {

                #region Pp
                // Creates four child results numbered 1 to 4. Ipkttest and Respon are replaced at
                // the start of each loop round, so only the first two objects made here can be
                // added as they are.
                QITestResult PPtest = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);
                QITestResult uadt = new QITestResult("TD_8_4_3 : Verify ADT/3e Packet", 2);
                QITestResult Ipkttest = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                QITestResult Respon = new QITestResult("TD_8_4_3 : Verify Response of ADT/3e Packet", 4);

                // Looks for a power transfer phase that contains an even ADT/3 message. A null
                // result goes to the outer else, which records ErrorFindings on the phase check.
                QIPhaseControl qIPhasePp = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_3_Even);

                if (qIPhasePp != null)
                {

                    // Replaces the found phase with the one GetMaxPhaseMsgs returns for the same
                    // phase and message type. All later lookups search this phase's qIMsgs.
                    qIPhasePp = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_3_Even);
                    PPtest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(PPtest, true);

                    #region Sec-1(Test related messages)
                    // testing msgs
                    var expected_msg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhasePp, MsgType.Auxiliary_Data_Transport_3_Even, 1);
                    // Null means no even ADT/3 packet was found for occurrence argument 1. In that
                    // case the sequence rounds are skipped and only the ADT result is added, as
                    // ErrorFindings.
                    if (expected_msg != null)
                    {
                        uadt.UpdateTestResult(TestResult.PASS);
                        uadt.UpdateTestDesc($"Tester sent ADT/3e packet at { StaticHelpers.FormatTime(expected_msg.dStartTime, Units.SI_Unit)}");
                        // Links the result to the packet's global index and its start and stop
                        // times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(uadt, expected_msg.GlobalPktIndex, expected_msg.dStartTime, expected_msg.dStopTime);
                        qITest.AddTest(uadt, true);

                        #region Sec-2(Inserted Packets sequence validation)
                        // Gives the order each sequence lookup searches for: received power, then
                        // CC, then the even ADT/3 message.
                        List<MsgType> Expectedmsgsseq = new List<MsgType>() { MsgType._24_bit_Received_Power, MsgType.CC, MsgType.Auxiliary_Data_Transport_3_Even };
                        List<MsgType> missingMsgs = null;
                        List<QIMsg> lineo;
                        int CounterFour = 0;
                        // Runs four rounds with CounterFour from 0 to 3. Each value is passed as
                        // the occurrence index and labelled with nthDescription(CounterFour + 1),
                        // so round 0 uses the description for 1.
                        while (CounterFour < 4)
                        {
                            Ipkttest = new QITestResult("TD_8_4_3 : Verify " + StaticHelpers.nthDescription(CounterFour + 1) + " Inserted Packet sequence", 3);
                            Respon = new QITestResult("TD_8_4_3 : Verify Response of " + StaticHelpers.nthDescription(CounterFour + 1) + " ADT/3e Packet", 4);

                            lineo = ObjComm.objhelper.GetQImsgSequencefromList
                                (qIPhasePp.qIMsgs, Expectedmsgsseq, out missingMsgs, CounterFour);

                            // A null lineo makes the comparison false, so a missing sequence and a
                            // short one both go to the else branch.
                            if (lineo?.Count == Expectedmsgsseq.Count)
                            {
                                // An RP error verdict here is kept by the missingMsgs check
                                // right after, which only sets Passed when no error is recorded.
                                if (lineo[0].msgType == MsgType._24_bit_Received_Power)
                                {
                                    var dec = ObjComm.objhelper.GetQIdecodedElement(lineo[0].iMsgElements, MsgDecodedEnum.RP_TesterSends);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Ipkttest, lineo[0].GlobalPktIndex, lineo[0].dStartTime, lineo[0].dStopTime);

                                    // The RP check passes only when the decoded parameter equals
                                    // the SEND_RP_AS_FAST_AS_POSSIBLE byte. Any other value writes
                                    // dec.DecodedVal into the description.
                                    if (dec.ParamValue == (byte)RPTester_Value0.SEND_RP_AS_FAST_AS_POSSIBLE)
                                    {
                                        Ipkttest.UpdateTestResult(TestResult.PASS);

                                        Ipkttest.UpdateTestDesc($"Tester sent RP/0 in the sequence, at { StaticHelpers.FormatTime(lineo.First().dStartTime, Units.SI_Unit)}");

                                    }
                                    else
                                    {
                                        Ipkttest.UpdateTestResult(TestResult.ErrorFindings);

                                        Ipkttest.UpdateTestDesc($"Tester sent RP/{dec.DecodedVal} in the sequence, at { StaticHelpers.FormatTime(lineo.First().dStartTime, Units.SI_Unit)}");
                                    }
                                }

                                // missingMsgs is read only after a full-length match. With a count
                                // of 0 or 1, the result becomes PASS unless the RP check above has
                                // already set ErrorFindings.
                                if (missingMsgs.Count > 1)
                                {
                                    Ipkttest.UpdateTestResult(TestResult.ErrorFindings);
                                    Ipkttest.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/3e");
                                }
                                else if (Ipkttest.TestResult != TestResult.ErrorFindings)
                                {
                                    Ipkttest.UpdateTestResult(TestResult.PASS);
                                    Ipkttest.UpdateTestDesc($"Tester sent the sequence of packets i.e, RP/0 CE ADT/3e at { StaticHelpers.FormatTime(lineo.First().dStartTime, Units.SI_Unit)}");

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Ipkttest, lineo.First().GlobalPktIndex, lineo.First().dStartTime, lineo.First().dStopTime);
                                }

                                // Takes the ADT message out of the matched sequence so that the
                                // BSUT response to it can be looked up in the whole phase.
                                QIMsg Ctrlmsg = lineo.Find(x => x.msgType == MsgType.Auxiliary_Data_Transport_3_Even); //cntrlpkt msg
                                if (Ctrlmsg != null)
                                {
                                    var response = ObjComm.objhelper.GetQImessageResponse(qIPhasePp.qIMsgs, Ctrlmsg, MsgDecodedEnum.DSXcde);

                                    if (response != null)
                                    {
                                        // NAK or NAK1 passes and BC or BC1 fails. Any other
                                        // response type leaves Respon at its initial result, but
                                        // its description and timing are still filled in.
                                        if (response.msgType==MsgType.NAK1 || response.msgType == MsgType.NAK)
                                            Respon.UpdateTestResult(TestResult.PASS);
                                        else if(response.msgType == MsgType.BC || response.msgType == MsgType.BC1)
                                            Respon.UpdateTestResult(TestResult.FAIL);
                                        Respon.UpdateTestDesc($"BSUT generated {response.msgType.ToString()} response for ADT/3e packet at{ StaticHelpers.FormatTime(response.dStartTime, Units.SI_Unit)}");
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Respon, response.GlobalPktIndex, response.dStartTime, response.dStopTime);
                                    }
                                    else
                                    {
                                        Respon.UpdateTestResult(TestResult.ErrorFindings);
                                        Respon.UpdateTestDesc($"No Response is observed for ADT/3e packet at { StaticHelpers.FormatTime(Ctrlmsg.dStartTime, Units.SI_Unit)}");
                                    }
                                }
                            }

                            else
                            {
                                // Respon gets ErrorFindings here with no description, because no
                                // ADT packet was matched to time it against.
                                Ipkttest.UpdateTestResult(TestResult.ErrorFindings);
                                Ipkttest.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/3e" +
                                    " for " + StaticHelpers.nthDescription(CounterFour + 1) + " time.");
                                Respon.UpdateTestResult(TestResult.ErrorFindings);
                            }
                            // Both results are added in every round, so four sequence and response
                            // pairs always follow the ADT result.
                            qITest.AddTest(Ipkttest, true);
                            qITest.AddTest(Respon, true);
                            CounterFour++;
                        }
                        #endregion
                    }
                    else
                    {// mark as failed
                        // Marks only the ADT result. No sequence or response results are added for
                        // this phase.
                        uadt.UpdateTestResult(TestResult.ErrorFindings);
                        uadt.UpdateTestDesc("Tester unable to send ADT/3e data packet.");
                        qITest.AddTest(uadt, true);
                    }
                    #endregion
                }

                #endregion


                else
                {
                    // Records ErrorFindings on the phase check. No ADT, sequence or response
                    // results are added.
                    PPtest.UpdateTestResult(TestResult.ErrorFindings);
                    PPtest.UpdateTestDesc("Tester unable to send ADT/3e data packet.");
                    qITest.AddTest(PPtest, true);
                }

            }
            catch (Exception ex)
            {
                // An exception is only logged. Any child results added before it stay in qITest.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }
            return retValue;
        }

        /// <summary>
        /// Builds the two status elements passed to waitforvalidMsgs: CC with order 1, then the
        /// even ADT/3 packet with order 2. Each element carries one text for received and one for
        /// not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lStatusList = new List<StatusMessageElement>();
            StatusMessageElement objscommest = new StatusMessageElement(MsgType.CC, false, 1, MsgDecodedEnum.DSXcde);
            objscommest.strReceivedExpData = "Tester establishes Communication with BSUT.";
            objscommest.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lStatusList.Add(objscommest);

            StatusMessageElement objseInit = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_3_Even, false, 2, MsgDecodedEnum.DSXcde);
            objseInit.strReceivedExpData = "Tester sent ADT/3e data packet.";
            objseInit.strNotreceivedExpData = "Tester yet to send ADT/3e, please adjust the coil!";
            lStatusList.Add(objseInit);

            return new StatusMessage(lStatusList, 2);

        }
        #endregion
    }
}
