/*
 * Runs and judges a renegotiation test in which the tester repeats a NEGO, SRQ/fsk, SRQ/en
 * sequence. The transmitter passes when it answers the first SRQ/en with ACK and at least four
 * later ones with NAK. ExecuteTestcase starts test 50 with extra bytes appended to a decoded
 * product type list, waits for the four packets listed by AddStatusMsgs, and stores the captured
 * messages as a QIvalidationhelper. ValidateTest hands the first helper to its two-argument
 * overload, which finds the power transfer phase before the BSID phase, groups the sequences, and
 * rates the first response, the ACK count and the NAK count. Errors in that overload are caught
 * and logged, and its bool result stays false.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics.Eventing;
using System.IO.Ports;
using System.Linq;
using System.Linq.Expressions;
using QiDataResultsModel;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
   /// <summary>
   /// Both ExecuteTestcase and ValidateTest read testCase without a null check, so it has to be
   /// assigned first.
   /// </summary>
   class TD_8_4_48_TEST_PTX_CPX_RNG_S11_RNG_001 : iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        /// <summary>
        /// ValidateTest reads only the first entry; ExecuteTestcase adds one per selected run.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #region Constructor
        public TD_8_4_48_TEST_PTX_CPX_RNG_S11_RNG_001()
        {
            
            // Fetches the tester communication object through its static getter, with argument
            // false.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        public bool ExecuteTestcase()
        {
            bool blnRetVal = false;
            // The service is started and stopped for every run, selected or not; only selected
            // runs capture messages.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> enums = new List<byte>();
                // Begins with the byte list decoded for PRODUCT_TYPE_OTHER and appends the fixed
                // bytes 0x03 and then 0x01; the combined list is passed to StartTestCase_V_1_3.
                enums = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PRODUCT_TYPE_OTHER,-1);
                enums.Add(0x03);
                enums.Add(0x01);
                // Starts test 50 on the authentication coil, with the byte list above as its extra
                // data.
                ObjComm.StartTestCase_V_1_3(50, AppFrameWork.CoilType.AUTH_READ_WRITE_COIL, AppFrameWork.SectionID.MOST_RECENT_POLL_START_TIME, true, true, enums, false, -1, true , 0, false, false, -1);
                // Prompts the operator to start playback first and only then to put the
                // transmitter on the authentication coil.
                ObjComm.Pol_UserInteractions(TestAction.START_TEST_PLAY, AppFrameWork.CoilType.NO_COIL, true, true,false);
                ObjComm.Pol_UserInteractions(TestAction.PTX_ON_COIL, AppFrameWork.CoilType.AUTH_READ_WRITE_COIL, true, true,false);
                
                 // Waits with the arguments 10 and 650 (50 + 600) for the status items from
                 // AddStatusMsgs, then snapshots the updated messages into a helper.
                 ObjComm.waitforvalidMsgs(10, (50+600), ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Complaince_AndroidTV_TRUE, CoilType.AUTH_READ_WRITE_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            // blnRetVal is never changed here, so false is returned; results are recorded in
            // testCase.TestResultObject.
            return blnRetVal;
        }
        public bool ValidateTest()
        {
            bool blnRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Calls the two-argument overload with the first helper, then pushes the resulting
                // state back through UpdateTestResult.
                blnRetVal = ValidateTest(testCase.TestResultObject,qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                    // Without a capture the result is Blocked, and no further checks are made.
                    testCase.TestResultObject.UpdateTestResult(TestResult.Blocked);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return blnRetVal;
        }
        
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnRetVal = false;
            // Any exception thrown inside, for example by First() on a phase with no messages, is
            // logged with the test id, and the sub-results attached so far remain.
            try
            {
                QITestResult qITest1 = new QITestResult("TD_8_4_48 : Verify Power Transfer Phase", 1);
                QITestResult qITest2 = new QITestResult("TD_8_4_48 : Verify response for 1st inserted SRQ/en data packet", 2);
                QITestResult qITest3 = new QITestResult("TD_8_4_48 : Verify Sequence of packets", 3);
                QITestResult qITest4 = new QITestResult("TD_8_4_48 : Verify the response of SRQ/en from sequences", 4);
                // In EPPx_TPR and EPPx_PTx modes the four checks are titled TD_8_4_49 instead of
                // TD_8_4_48.
                if (QIHelper.QIAppmode == QIAppMode.EPPx_TPR || QIHelper.QIAppmode == QIAppMode.EPPx_PTx)
                {
                    qITest1 = new QITestResult("TD_8_4_49 : Verify Power Transfer Phase", 1);
                    qITest2 = new QITestResult("TD_8_4_49 : Verify response for 1st inserted SRQ/en data packet", 2);
                    qITest3 = new QITestResult("TD_8_4_49 : Verify Sequence of packets", 3);
                    qITest4 = new QITestResult("TD_8_4_49 : Verify the response of SRQ/en from sequences", 4);
                }

                double dStoptime = 0.0;
                // The BSID phase anchors the search; without it, only qITest1 is reported, as
                // Blocked.
                QIPhaseControl phaseIdentification = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.BSID);
                if (phaseIdentification != null)
                {
                    // Looks for the power transfer phase before the BSID phase's index; without
                    // it, only qITest1 is reported, as Blocked.
                    QIPhaseControl qIPhase_PT = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, phaseIdentification.index);
                    if (qIPhase_PT != null)
                    {
                        List<QIMsg> oMsg = null;
                        var qIPhase_D=   ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PHASE_DETECTION, phaseIdentification.index);
                        if(qIPhase_D!=null)
                            oMsg = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhase_PT.qIMsgs.First().dStartTime && x.dStartTime <= qIPhase_D.qIMsgs.First().dStartTime);
                        else
                            oMsg = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhase_PT.qIMsgs.First().dStartTime);


                        // oMsg is an out argument here, so the grouping below works on the list
                        // this call produces.
                        ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out oMsg);
                        // Finding both phases is the pass condition for qITest1, which is attached
                        // at once.
                        qITest1.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(qITest1, true);
                        List<List<QIMsg>> NEGO_SRQ_Messages = new List<List<QIMsg>>();
                        List<MsgType> messageTypes = new List<MsgType> { MsgType.NEGO_RESPONSE_PACKET, MsgType.SRQ_FSK_DATA_PACKET, MsgType.SRQ_FSK_DATA_PACKET };
                        List<MsgType> responseA = new List<MsgType>();
                        QIMsg ackresponse = null, natresponse = null, natresponse1 = null;
                        List<QIMsg> srq_end_phase = new List<QIMsg>();
                        List<QIMsg> consecutive_phases = new List<QIMsg>();
                        // Each group returned is one renegotiation sequence; more than 4, that is
                        // at least 5, are needed for the full checks.
                        List<List<QIMsg>> Nego_srq_groups = ObjComm.objhelper.GetRenegotiateSequence(oMsg);
                        if (Nego_srq_groups.Count > 4)
                        {
                            // This PASS is provisional: when at least 5 responses are found, the
                            // ACK count below overwrites qITest3's result and description.
                            qITest3.UpdateTestResult(TestResult.PASS);
                            qITest3.UpdateTestDesc(String.Format("Tester sent NEGO - SRQ/fsk - SRQ/en sequence for 5 times."));
                            List<List<QIMsg>> BSUT_response_Nego_Nak = new List<List<QIMsg>>();
                            List<QIMsg> BSUT_response_Nego_Nak_temp = new List<QIMsg>();
                            for (int i = 0; i < Nego_srq_groups.Count; i++)
                            {
                                // In each group, the message whose MsgDesc contains "End
                                // Negotiation" starts a response list. Groups without one add
                                // nothing, so BSUT_response_Nego_Nak can hold fewer lists than
                                // Nego_srq_groups.
                                QIMsg unknown = Nego_srq_groups[i].Find(x => x.MsgDesc.Contains("End Negotiation"));
                                if (unknown != null)
                                {
                                    BSUT_response_Nego_Nak_temp.Add(unknown);
                                    // The message returned by GetImmediateQImsg is kept as the
                                    // response only when its category is UNKNOWN, so each list
                                    // holds one or two messages.
                                    QIMsg EndNego  = m_ObjComm.objhelper.GetImmediateQImsg(Nego_srq_groups[i], unknown, false, MsgDecodedEnum.UNDEFINED);
                                    if (EndNego!=null && EndNego.msgCategory == MsgCategory.UNKNOWN)
                                        BSUT_response_Nego_Nak_temp.Add(EndNego);
                                    BSUT_response_Nego_Nak.Add(BSUT_response_Nego_Nak_temp);
                                    // A fresh list per group keeps the messages of different
                                    // sequences apart.
                                    BSUT_response_Nego_Nak_temp = new List<QIMsg>();
                                }
                            }
                            if (BSUT_response_Nego_Nak.Count > 4)
                            {
                                // Index 1 of the first list is the response to the first inserted
                                // SRQ/en; a list holding one message means no response was kept,
                                // which gives FAIL.
                                if (BSUT_response_Nego_Nak[0].Count > 1)
                                {
                                    if (BSUT_response_Nego_Nak[0][1].msgType != MsgType.ACK_DATA_PACKET && BSUT_response_Nego_Nak[0][1].msgType != MsgType.ACK_ATN_DATA_PACKET)
                                    {
                                        qITest2.UpdateTestResult(TestResult.FAIL);
                                    }
                                    else
                                    {
                                        qITest2.UpdateTestResult(TestResult.PASS);
                                    }
                                    qITest2.UpdateTestDesc($"Logged Response for 1st inserted SRQ/en is {BSUT_response_Nego_Nak[0][1].msgType}");
                                    
                                }
                                else
                                {
                                    qITest2.UpdateTestResult(TestResult.FAIL);
                                    qITest2.UpdateTestDesc("No response for 1st inserted SRQ/en data packet");
                                }
                                // ACKs are counted over every message of every list, and only a
                                // count of exactly one gives PASS; responses ACK, ACK, NAK, NAK,
                                // NAK give AckCount 2 and FAIL.
                                int AckCount = 0;
                                for (int i = 0; i < BSUT_response_Nego_Nak.Count; i++)
                                {
                                    for (int j = 0; j < BSUT_response_Nego_Nak[i].Count; j++)
                                    {
                                        if (BSUT_response_Nego_Nak[i][j].msgType == MsgType.ACK_DATA_PACKET|| BSUT_response_Nego_Nak[i][j].msgType == MsgType.ACK_ATN_DATA_PACKET)
                                        {
                                            AckCount++;
                                        }
                                    }
                                        
                                }
                                if (AckCount > 1)
                                    {
                                        qITest3.UpdateTestResult(TestResult.FAIL);
                                        qITest3.UpdateTestDesc(String.Format("Tester seen more then 1 ACK response"));
                                    }
                                    else if (AckCount == 0)
                                    {
                                        qITest3.UpdateTestResult(TestResult.FAIL);
                                        qITest3.UpdateTestDesc("No ACK Response is observed");
                                    }
                                    else
                                    {
                                        qITest3.UpdateTestResult(TestResult.PASS);
                                        qITest3.UpdateTestDesc(String.Format($"Tester seen {AckCount} ACK response"));
                                    }
                                int NakCount = 0;
                                // Starts at the second list, since the first is expected to hold
                                // the ACK. Responses ACK, NAK, NAK, NAK, NAK give NakCount 4 and
                                // PASS, while three NAKs give FAIL.
                                for (int i = 1; i < BSUT_response_Nego_Nak.Count; i++)
                                {
                                    for (int j = 0; j < BSUT_response_Nego_Nak[i].Count; j++)
                                    {
                                        if (BSUT_response_Nego_Nak[i][j].msgType == MsgType.NAK_RESPONSE_PACKET)
                                        {
                                            NakCount++;
                                        }
                                    }

                                }
                                if (NakCount < 4)
                                {
                                    qITest4.UpdateTestResult(TestResult.FAIL);
                                    qITest4.UpdateTestDesc("Tester seen less than 4 NAK responses");
                                }
                                else
                                {
                                    qITest4.UpdateTestResult(TestResult.PASS);
                                    qITest4.UpdateTestDesc(String.Format($"Tester seen upto {NakCount} NAK responses"));
                                }
                            }
                            else
                            {
                                // Fewer than 5 End Negotiation lists leave qITest2, qITest3 and
                                // qITest4 all Could_Not_Test.
                                qITest2.UpdateTestResult(TestResult.Could_Not_Test);
                                qITest2.UpdateTestDesc("Could not capture 5 End Negotiation sequences, verify setup and re-run");
                                qITest3.TestResult = TestResult.Could_Not_Test;
                                qITest3.UpdateTestDesc("Could not capture 5 End Negotiation sequences, verify setup and re-run");
                                qITest4.UpdateTestResult(TestResult.Could_Not_Test);
                                qITest4.UpdateTestDesc("Could not capture 5 End Negotiation sequences, verify setup and re-run");
                            }
                            // qITest2 and qITest4 are attached only on this branch; qITest3 is
                            // attached after the if/else, so the order added is 1, 2, 4, 3.
                            qITest.AddTest(qITest2, true);
                            qITest.AddTest(qITest4, true);

                        }
                        else
                        {
                            // With fewer than 5 groups, qITest2 and qITest4 are never attached.
                            // More than 4 NEGO_RESPONSE_PACKET messages in oMsg give FAIL for
                            // qITest3, and fewer give Blocked.
                            var nakcount = oMsg.FindAll(x => x.msgType == MsgType.NEGO_RESPONSE_PACKET);
                            if (nakcount.Count > 4)
                            {
                                qITest3.UpdateTestResult(TestResult.FAIL);
                                qITest3.UpdateTestDesc(String.Format("Tester failed to receive ACK/ATN and upto 4 NAK sequence."));
                            }
                            else
                            {
                                qITest3.UpdateTestResult(TestResult.Blocked);
                                qITest3.UpdateTestDesc(String.Format("Tester failed to send NEGO - SRQ/fsk - SRQ/en sequence for 5 times."));
                            }
                        }
                        qITest.AddTest(qITest3, true);
                    }
                                   else
                                {
                                   // Reached when a BSID phase exists but no power transfer phase
                                   // precedes it.
                                   qITest1.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                                   qITest1.UpdateTestResult(TestResult.Blocked);
                                   qITest.AddTest(qITest1, true);
                               }
                       }
                              else
                           {
                            qITest1.UpdateTestDesc("Tester unable to send Sequence of data Packets, Verify the setup and re run.");
                            qITest1.UpdateTestResult(TestResult.Blocked);
                            qITest.AddTest(qITest1, true);
                          }
                     }
                  catch (Exception ex)
                      {
                        // Logs the exception text together with the test id at ERROR level; no
                        // sub-result is changed for the failure.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
                      }
                      return blnRetVal;
            }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsmsg = new List<StatusMessageElement>();
            StatusMessageElement smtemp;
            // Four expected items, numbered 1 to 4: FSK data, NEGO, SRQ/fsk and SRQ/en.
            smtemp = new StatusMessageElement(MsgType.FSK_DATA_PACKET, false, 1, MsgDecodedEnum.UNDEFINED,null);
            smtemp.strReceivedExpData = "Tester establishes Communication with BSUT.";
            smtemp.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            stsmsg.Add(smtemp);
            smtemp = new StatusMessageElement(MsgType.NEGO_RESPONSE_PACKET, false, 2, MsgDecodedEnum.UNDEFINED,null);
            smtemp.strReceivedExpData = "Tester sent NEGO data packet.";
            smtemp.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            stsmsg.Add(smtemp);
            // The two SRQ_FSK_DATA_PACKET items share a message type and differ by the decoded
            // field and expected value given as the last two arguments.
            smtemp = new StatusMessageElement(MsgType.SRQ_FSK_DATA_PACKET, false, 3, MsgDecodedEnum.FSK_PARAMETER_POINT1, 0x01);
            smtemp.strReceivedExpData = "Tester sent SRQ/fsk data packet.";
            smtemp.strNotreceivedExpData = "Tester yet to send SRQ/fsk data packet, please adjust the coil!";
            stsmsg.Add(smtemp);
            smtemp = new StatusMessageElement(MsgType.SRQ_FSK_DATA_PACKET, false, 4, MsgDecodedEnum.LENGTH_EN_PARAMETER, 0x01);
            smtemp.strReceivedExpData = "Tester sent SRQ/en data packet.";
            smtemp.strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!";
            stsmsg.Add(smtemp);
            // ExecuteTestcase passes this object to waitforvalidMsgs.
            StatusMessage MSgdisp = new StatusMessage(stsmsg, 4);
            return MSgdisp;
        }
    }
}
