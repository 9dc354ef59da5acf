/*
 * Runs one tester scenario for an authentication sequence check and then grades the captured
 * traffic. ExecuteTestcase starts the service and drives the tester through coil placement and a
 * load switch. It waits for messages and appends the capture, with the firmware assertion
 * messages, to qIvalidationhelpers. ValidateTest then hands the first stored capture to
 * ValidateTest1, which walks a nested chain of checks and adds each subtest to the parent result
 * as it goes. Later checks mostly run only when the earlier message was found, and ExecuteTestcase
 * must run first because only it fills the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using Microsoft.CSharp;
using QiDataResultsModel;

namespace QiDataModelTPR.ZaldeTec.AuthenticationSequenceCheck
{
    /// <summary>
    /// Implements iTestCase. testCase must be assigned before either ExecuteTestcase or
    /// ValidateTest is called, because both dereference it for TestId and TestResultObject.
    /// </summary>
    public class TD_10_5_Authentication_Packet_Sequence_Check_PP_TX_AUTH_DTS : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Holds no default value; it stays null until the testCase property is set.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captures are appended and never removed in the code here, so ValidateTest always grades
        /// the entry at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_10_5_Authentication_Packet_Sequence_Check_PP_TX_AUTH_DTS()
        {
            // The communication object comes from GetTesterCommCfgObject(false). The list starts
            // empty, so ValidateTest reports NoApplicable if no capture is ever added.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool rslt = false;
         
            // Start_Service and Stop_Service bracket the run with the same TestId string. When the
            // result object is not selected, the service is only started and stopped and no
            // capture is stored.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);   //Test_Id 223
            if (testCase.TestResultObject.m_IsSelected)
            {
                
                
                // Sets up the session for the highest power PPDE coil and the Authentication
                // section before the tester is asked to place a coil.
                ObjComm.startTestCaseZaldeTec(8, CoilType.PPDE_Highest_Power_Coil_15_0W, SectionID_PPDE_2_0.Authentication, true, true, true, null, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType.TPR_MP1, true, true);

                // Pauses between the coil placement request and the load switch request.
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.Switch_Load, CoilType.PPDE_Highest_Power_Coil_15_0W, true, true);
                // Waits on the tester with the five-minute delay, the firmware update count and
                // the status message built by AddStatusMsgs. Getupdatedmsgs is read only after
                // this returns.
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // QIPhaseControl and FWassersionMsgs of this helper are what ValidateTest1 reads
                // later, so this line links execution to validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PPDE_Highest_Power_Coil_15_0W));
                
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return rslt;
        }


        /// <summary>
        /// Grades only the first capture. With no capture, the test is marked NoApplicable with a
        /// setup hint instead of running any checks.
        /// </summary>
        public bool ValidateTest()
        {
            bool rslt = false;
            if (qIvalidationhelpers.Count > 0)
            {
                rslt = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);
                // ValidateTest1 records its subtests on TestResultObject, and the overall
                // TestResult it holds is then committed through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NoApplicable);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return rslt;
        }
        /// <summary>
        /// Each QITestResult gets a name and a number. The numbers do not follow declaration order:
        /// sTest02 is 17 and sTest03 is 18, and no sTest05 exists. Subtests are added in the order
        /// they are judged, so sTest04 is added before sTest03. If an exception is thrown partway,
        /// the subtests added so far stay on qITest.
        /// </summary>
        public bool ValidateTest1(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool rslt = false;
            try
            {
                var sTest01 = new QITestResult("TD_10_5 : Regulate to 5.5V", 1);
                var sTest02 = new QITestResult("TD_10_5 : Switch load current to 250mA", 17);
                var sTest03 = new QITestResult("TD_10_5 : Verify 10 consequent control error packets between Load", 18);
                var sTest04 = new QITestResult("TD_10_5 : Switch load current to 500mA", 2);
                var sTest06 = new QITestResult("TD_10_5 : Verify 10 consequent control error packets", 3);
                var sTest07 = new QITestResult("TD_10_5 : Verify Request_PPTX(0x28 0x0C 0x00)", 4);
                var sTest08 = new QITestResult("TD_10_5 : Verify PPTX(0x02 0x01)", 5);
                var sTest09 = new QITestResult("TD_10_5 : Verify 10 consequent control error packets", 6);
                var sTest10 = new QITestResult("TD_10_5 : Verify Request_PPID(0x28 0x01 0x00)", 7);
                var sTest11 = new QITestResult("TD_10_5 : Verify PPID(0x01 0xB0)", 8);
                var sTest12 = new QITestResult("TD_10_5 : Verify Key Request", 9);
                var sTest13 = new QITestResult("TD_10_5 : Verify Key Response", 10);
                var sTest14 = new QITestResult("TD_10_5 : Verify Final Authentication Request", 11);
                var sTest15 = new QITestResult("TD_10_5 : Verify Final Authentication Response", 12);
                var sTest16 = new QITestResult("TD_10_5 : Verify Signature is valid in the Response", 13);
                var sTest17 = new QITestResult("TD_10_5 : Verify Authentication Sequence", 14);
                var sTest18 = new QITestResult("TD_10_5 : Verify Chip Signature", 15);



                // Finds the ping-phase control entry holding the expected proprietary message.
                // When none is found, sTest01 is the only subtest reported, as NoApplicable.
                var lstQi = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, MsgType.Proprietary, 6, MsgDecodedEnum.Proprietary, false);
                if (lstQi != null)
                {
                    // validateVR compares against 5.5 with the extra argument 5 and writes the
                    // verdict into sTest01. Every later check runs only when that verdict is PASS.
                    ObjComm.objhelper.validateVR(sTest01, lstQi.qIMsgs, (double)5.5, 5);
                    qITest.AddTest(sTest01, true);
                    if (sTest01.TestResult == TestResult.PASS)
                    {
                        // The 250 mA step must match exactly. The 500 mA step below first tries an
                        // exact match and then falls back to any load from 490 to 510 mA.
                        AssersionMsg asr250mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 250);
                        if (asr250mA != null)
                        {
                            sTest02.UpdateTestResult(TestResult.PASS);
                            sTest02.UpdateTestDesc("Tester applied 250mA load current at " + StaticHelpers.FormatTime(asr250mA.dStartTime), -1);
                            // Ties the subtest to the assertion's global packet index and its
                            // start and stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(sTest02, asr250mA.GlobalPktIndex, asr250mA.dStartTime, asr250mA.dStopTime);
                            qITest.AddTest(sTest02, true);
                            AssersionMsg asr500mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 500);
                            if (asr500mA == null) asr500mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 490, 510);
                            if (asr500mA != null)
                            {
                                sTest04.UpdateTestResult(TestResult.PASS);
                                sTest04.UpdateTestDesc("Tester applied 500mA load current at " + StaticHelpers.FormatTime(asr500mA.dStartTime), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(sTest04, asr500mA.GlobalPktIndex, asr500mA.dStartTime, asr500mA.dStopTime);
                                qITest.AddTest(sTest04, true);


                                // Counts CCE messages whose start time lies between the 250 mA and
                                // 500 mA assertion starts, with both ends included. Only the count
                                // is checked. For example, 12 messages pass, and the mapping spans
                                // from the first one's start to the last one's stop. Nine messages
                                // give NoApplicable rather than FAIL.
                                var lst10_cnt = lstQi.qIMsgs.FindAll(x => x.dStartTime >= asr250mA.dStartTime && x.dStartTime <= asr500mA.dStartTime && x.msgType == MsgType.CCE);
                                if (lst10_cnt.Count >= 10)
                                {
                                    sTest03.UpdateTestResult(TestResult.PASS);
                                    sTest03.UpdateTestDesc("Tester sent 10 consequent control error packets between 250mA and 500mA", -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(sTest03, lst10_cnt.First().GlobalPktIndex, lst10_cnt.First().dStartTime, lst10_cnt.Last().dStopTime);
                                    qITest.AddTest(sTest03, true);
                                }
                                else
                                {
                                    sTest03.UpdateTestResult(TestResult.NoApplicable);
                                    sTest03.UpdateTestDesc("Tester failed to send 10 consequent control error packets between 250mA and 500mA",-1);

                                    qITest.AddTest(sTest03, true);
                                }

                                QIMsg PropMT3 = null;
                                // Request_PPTX is found by its proprietary decoded value. Its
                                // start closes the second CCE window, which opens at the 500 mA
                                // assertion start.
                                QIMsg Prop280C = ObjComm.objhelper.GetExpectedQIMessage(lstQi.qIMsgs, MsgType.Proprietary, MsgDecodedEnum.Proprietary, 12);
                                if (Prop280C != null)
                                {
                                    var lst10_cnt2 = lstQi.qIMsgs.FindAll(x => x.dStartTime >= asr500mA.dStartTime && x.dStartTime <= Prop280C.dStartTime && x.msgType == MsgType.CCE);
                                    if (lst10_cnt2.Count >= 10)
                                    {
                                        sTest06.UpdateTestResult(TestResult.PASS);
                                        sTest06.UpdateTestDesc("Tester sent 10 consequent control error packets before sending Request_PPTX", -1);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(sTest06, lst10_cnt2.First().GlobalPktIndex, lst10_cnt2.First().dStartTime, lst10_cnt2.Last().dStopTime);
                                        qITest.AddTest(sTest06, true);
                                    }
                                    else
                                    {
                                        sTest06.UpdateTestResult(TestResult.NoApplicable);
                                        sTest06.UpdateTestDesc("Tester failed to send 10 consequent control error packets before sending Request_PPTX",-1);
                                        
                                        qITest.AddTest(sTest06, true);
                                    }
                                    sTest07.UpdateTestResult(TestResult.PASS);
                                    sTest07.UpdateTestDesc("Tester sent Request_PPTX at " + StaticHelpers.FormatTime(Prop280C.dStartTime), -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(sTest07, Prop280C.GlobalPktIndex, Prop280C.dStartTime, Prop280C.dStopTime);
                                    qITest.AddTest(sTest07, true);
                                    // The response is searched relative to Prop280C.
                                    // Verify_PPDE_2_0_Response sets the result of sTest08 itself
                                    // for the PPTX message type.
                                    PropMT3 = ObjComm.objhelper.GetQImessageResponse_PPDE(lstQi.qIMsgs, MsgType.Proprietary, Prop280C);
                                    if (PropMT3 != null)
                                    {
                                        ObjComm.objhelper.Verify_PPDE_2_0_Response(PropMT3, MsgType.PPDE_PPTX, sTest08);
                                        qITest.AddTest(sTest08, true);
                                    }
                                    else { sTest08.UpdateTestDesc("Response message for Request_PPTX was not found.",-1); sTest08.UpdateTestResult(TestResult.NoApplicable); qITest.AddTest(sTest08, true); }
                                }
                                else { sTest07.UpdateTestResult(TestResult.NoApplicable); sTest07.UpdateTestDesc("Tester failed to send Request_PPTX packet, verify the setup and rerun.",-1);  qITest.AddTest(sTest07, true); }



                                // The Request_PPID branch runs whether or not Request_PPTX was
                                // found. In the missing case Prop280C stays null, which the third
                                // window handles.
                                QIMsg PropMT1 = null;
                                QIMsg Prop2801 = ObjComm.objhelper.GetExpectedQIMessage(lstQi.qIMsgs, MsgType.Proprietary, MsgDecodedEnum.Proprietary, 1);
                                if (Prop2801 != null)
                                {
                                    // The window for the third control error count runs from the
                                    // Request_PPTX start to the Request_PPID start; when Request_PPTX
                                    // was not found the window is empty and the count falls short.
                                    var lst10_cnt3 = Prop280C == null ? new List<QIMsg>() : lstQi.qIMsgs.FindAll(x => x.dStartTime >= Prop280C.dStartTime && x.dStartTime <= Prop2801.dStartTime && x.msgType == MsgType.CCE);
                                    // Uses the same rule as the earlier windows: ten or more CCE
                                    // messages pass, and fewer give NoApplicable.
                                    if (lst10_cnt3.Count >= 10)
                                    {
                                        sTest09.UpdateTestResult(TestResult.PASS);
                                        sTest09.UpdateTestDesc("Tester sent 10 consequent control error packets inbetween Proprietary packets", -1);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(sTest09, lst10_cnt3.First().GlobalPktIndex, lst10_cnt3.First().dStartTime, lst10_cnt3.Last().dStopTime);
                                        qITest.AddTest(sTest09, true);
                                    }
                                    else
                                    {
                                        sTest09.UpdateTestResult(TestResult.NoApplicable);
                                        sTest09.UpdateTestDesc("Tester failed to send 10 consequent control error packets inbetween Proprietary packets", -1);
                                        qITest.AddTest(sTest09, true);
                                    }
                                    sTest10.UpdateTestResult(TestResult.PASS);
                                    sTest10.UpdateTestDesc("Tester sent Request_PPID at " + StaticHelpers.FormatTime(Prop2801.dStartTime), -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(sTest10, Prop2801.GlobalPktIndex, Prop2801.dStartTime, Prop2801.dStopTime);
                                    qITest.AddTest(sTest10, true);
                                    // The PPID response is searched relative to Prop2801. The key
                                    // request and final authentication checks are reached only
                                    // when this response exists.
                                    PropMT1 = ObjComm.objhelper.GetQImessageResponse_PPDE(lstQi.qIMsgs, MsgType.Proprietary, Prop2801);
                                    if (PropMT1 != null)
                                    {
                                        ObjComm.objhelper.Verify_PPDE_2_0_Response(PropMT1, MsgType.PPDE_PPID, sTest11);
                                        qITest.AddTest(sTest11, true);

                                        // ValidateAuthExpectedMsgs searches AuthMsgList for the
                                        // given type and fills the subtest, and a non-null return
                                        // means the message was found. Without a key request, only
                                        // sTest12 is added; the key response, chip signature and
                                        // final authentication checks are then skipped.
                                        if (ObjComm.objhelper.ValidateAuthExpectedMsgs(sTest12, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.KEY_REQUEST, 0) != null)
                                        {
                                            qITest.AddTest(sTest12, true);
                                            //Key Response(0xF2)
                                            var lstKvp = ObjComm.objhelper.ValidateAuthExpectedMsgs(sTest13, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.KEY_RESPONSE, 0, false);
                                            // sTest13 is added whether or not the key response was
                                            // found. Only the chip signature check depends on
                                            // lstKvp.
                                            qITest.AddTest(sTest13, true);
                                            if (lstKvp != null)
                                            {
                                              // The signature check reads three payloads from the
                                              // key response by decoded enum: ChipSign,
                                              // Certificate and Cert1SignedbySS. An empty element
                                              // list is reported as FAIL, the same as an invalid
                                              // signature.
                                              CertificateEngine objCert = new CertificateEngine();
                                              if (lstKvp.msgElements.Count > 0)
                                              {
                                                if (objCert.VerifyQuavilorChipSignature(lstKvp.msgElements.GetMsgElement(MsgDecodedEnum.ChipSign).PayloadBytes, lstKvp.msgElements.GetMsgElement(MsgDecodedEnum.Certificate).PayloadBytes, lstKvp.msgElements.GetMsgElement(MsgDecodedEnum.Cert1SignedbySS).PayloadBytes))
                                                {
                                                  sTest18.UpdateTestResult(TestResult.PASS);
                                                  // Maps the chip signature subtest to the first QiMsg
                                                  // of the key response.
                                                  ModuleHelperTPR.Map_TestResult_Index_Timing(sTest18, lstKvp.QiMsgs.First().GlobalPktIndex, lstKvp.QiMsgs.First().dStartTime, lstKvp.QiMsgs.First().dStopTime);
                                                  sTest18.UpdateTestDesc("Chip Signature found in the Authentication sequence was Valid", -1);
                                                  qITest.AddTest(sTest18, true);
                                                }
                                                else
                                                {
                                                  sTest18.UpdateTestResult(TestResult.FAIL);
                                                  sTest18.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.", -1);
                                                  qITest.AddTest(sTest18, true);
                                                }
                                              }
                                              else
                                              {
                                                sTest18.UpdateTestResult(TestResult.FAIL);
                                                sTest18.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.", -1);
                                                qITest.AddTest(sTest18, true);
                                              }

                                              
                                            }
                                            // Runs whenever the key request was found, even if the
                                            // key response or chip signature check did not
                                            // succeed.
                                            if (ObjComm.objhelper.ValidateAuthExpectedMsgs(sTest14, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.FinalAuthRequest, 0) != null)
                                            {
                                                qITest.AddTest(sTest14, true);
                                                // sTest15 is added whatever this lookup returns.
                                                // Only sTest14 gates the signature and header
                                                // checks.
                                                ObjComm.objhelper.ValidateAuthExpectedMsgs(sTest15, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.FinalAuthResponse, 0, false);
                                                qITest.AddTest(sTest15, true);
                                                // The signature verdict comes from the firmware
                                                // assertion list, not from AuthMsgList. The first
                                                // DERans assertion is taken: an AuthStat of Valid
                                                // passes, any other status fails, and no DERans
                                                // gives NoApplicable.
                                                var derans = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.DERans);
                                                if (derans != null)
                                                {
                                                    if (derans.AuthPktType == Auth_Pkt_Type.DERans && derans.AuthStat == Auth_Status.Valid)
                                                    {
                                                        sTest16.UpdateTestResult(TestResult.PASS);
                                                        ModuleHelperTPR.Map_TestResult_Index_Timing(sTest16, derans.GlobalPktIndex, derans.dStartTime, derans.dStopTime);
                                                        sTest16.UpdateTestDesc("Signature found in the Authentication sequence was Valid", -1);
                                                        qITest.AddTest(sTest16, true);
                                                        // The header check runs only after a valid
                                                        // signature, so sTest17 is added only on that path.
                                                        VerifyEvenHeader(sTest17, ObjComm.m_StrmSrv.AuthMsgList);
                                                        qITest.AddTest(sTest17, true);
                                                    }
                                                    else
                                                    {
                                                        sTest16.UpdateTestResult(TestResult.FAIL);
                                                        sTest16.UpdateTestDesc("Signature contained in the Authentication sequence was Not Valid.", -1);
                                                        qITest.AddTest(sTest16, true);
                                                    }
                                                }
                                                else
                                                {
                                                    sTest16.UpdateTestResult(TestResult.NoApplicable);
                                                    sTest16.UpdateTestDesc("Authentication Signature was not found, Verify the setup and rerun", -1);
                                                    qITest.AddTest(sTest16, true);
                                                }
                                            }
                                            else qITest.AddTest(sTest14, true);
                                            
                                        }
                                        else qITest.AddTest(sTest12, true);
                                    }
                                    else
                                    {
                                        // A missing PPID response is reported as FAIL, while the
                                        // other missing messages in this chain are reported as
                                        // NoApplicable.
                                        sTest11.UpdateTestDesc("Response message PPID not found, Verify the setup and rerun",-1);sTest11.UpdateTestResult(TestResult.FAIL); qITest.AddTest(sTest11, true);
                                    }
                                }
                                else
                                { sTest10.UpdateTestResult(TestResult.NoApplicable); sTest10.UpdateTestDesc("Tester failed to Request_PPID packet, verify the setup and rerun.",-1); qITest.AddTest(sTest10, true); }
                            }
                            else {
                                // Reaching here means the 250 mA step passed, but neither an exact
                                // 500 mA load nor one from 490 to 510 mA was found. No later check
                                // runs.
                                sTest04.UpdateTestResult(TestResult.NoApplicable); sTest04.UpdateTestDesc("Tester failed to apply 500mA load current, Verify the setup and rerun.",-1); qITest.AddTest(sTest04, true);
                            }
                        }
                        else
                        {
                            sTest02.UpdateTestResult(TestResult.NoApplicable); sTest02.UpdateTestDesc("Tester failed to apply 250mA load current, Verify the setup and rerun.",-1); qITest.AddTest(sTest02, true);
                        }
                    }
                }
                else
                {
                    sTest01.UpdateTestDesc("Request_PPSET message was not found, Verify the setup and rerun.",-1);
                    sTest01.UpdateTestResult(TestResult.NoApplicable);
                    qITest.AddTest(sTest01, true);
                }
            }
            catch (Exception ex)
            {
                // The log entry carries the class and method name, and the method still returns
                // rslt afterwards.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_10_5_Authentication_Packet_Sequence_Check_PP_TX_AUTH_DTS-> ValidateTest1()" + ex);
            }
            return rslt;
        }
        /// <summary>
        /// The first QiMsg of each AuthMsg must be one of seven accepted message types. Each
        /// accepted entry sets PASS again. The first entry outside the set writes its AuthMsgType
        /// and packet type into the description, sets FAIL and breaks the loop, so no later entry
        /// can overwrite the FAIL. An empty list leaves the subtest's result as it was. Exceptions
        /// are caught and discarded, such as First throwing on an entry with no QiMsgs.
        /// </summary>
        public void VerifyEvenHeader(QITestResult testObj, List<AuthMsg> authMsgList)
        {
            try
            {
                for (int i = 0; i < authMsgList.Count(); i++)
                {
                    if (authMsgList[i].QiMsgs.First().msgType != MsgType.PDE && 
                        authMsgList[i].QiMsgs.First().msgType != MsgType.Data_Hlafword2 && 
                        authMsgList[i].QiMsgs.First().msgType != MsgType.Data_QTP && 
                        authMsgList[i].QiMsgs.First().msgType != MsgType.Data_QDP && 
                        authMsgList[i].QiMsgs.First().msgType != MsgType.Data_PTT && 
                        authMsgList[i].QiMsgs.First().msgType != MsgType.Data_PDT && 
                        authMsgList[i].QiMsgs.First().msgType != MsgType.Data_FOD)
                    {
                        testObj.UpdateTestDesc(string.Format("First packet in the {0} was not contains ADT with Even Header. Obtained packet : {1}", authMsgList[i].AuthMsgType, authMsgList[i].QiMsgs.First().msgType), -1);
                        testObj.UpdateTestResult(TestResult.FAIL);
                        break;
                    }
                    else { testObj.UpdateTestResult(TestResult.PASS); }

                }
            }
            catch (Exception ex)
            { }
        }
        /// <summary>
        /// Builds the status message passed to waitforvalidMsgs. It has one element keyed on CCE
        /// with decoded type PrTx, whose two strings hold the text for the
        /// communication-established and not-yet-established cases. The values 1 and 10 are passed
        /// through as given.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstEle = new List<StatusMessageElement>();
            var sub1 = new StatusMessageElement(MsgType.CCE, false, 1, MsgDecodedEnum.PrTx) { strReceivedExpData = "Tester established Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" };
            lstEle.Add(sub1);
            return new StatusMessage(lstEle, 10);
        }
    }
}
