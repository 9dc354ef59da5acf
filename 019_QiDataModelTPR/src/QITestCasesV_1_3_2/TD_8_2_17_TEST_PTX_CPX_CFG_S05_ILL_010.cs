/*
 * Runs a section 8 test case that expects RP/2 and grades the traffic it captures. ExecuteTestcase
 * starts the tester service and builds a start list from an enum code followed by the bytes 2,
 * 0x3A and 0x12. It starts test 17 with the phone in the coil, asks the user to place and then
 * remove the device, waits for a configuration packet and an RP packet, and stores the capture.
 * ValidateTest grades that capture into up to three sub-results under testCase.TestResultObject:
 * the RP/2 packet and its payload, T_terminate, and the configuration packet. The stored capture
 * links the two calls, so ExecuteTestcase has to come first.
 */
using System;
using AppFrameWork;
using Newtonsoft.Json.Linq;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase; testCase must be set by the caller before ExecuteTestcase or the
    /// parameterless ValidateTest, since both use it without a null check.
    /// </summary>
    class TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_010:iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase { get; set; } = null;
        public QI_TesterCommCfg ObjComm { get; set; } = null;
        /// <summary>
        /// Holds at most one capture per ExecuteTestcase call; only element 0 is validated, and an
        /// empty list means INCONCLUSIVE.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get; set; } = null;
        public TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_010()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bReturn = false;
            ObjComm.Start_Service(testCase.TestId, null,false,223);
            // An unselected test still starts and stops the service, but it adds no capture, which
            // later turns into an INCONCLUSIVE result.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> qi_Enum_list = new List<byte>();
                // The enum code's bytes replace the empty list, and 2, 0x3A, 0x12 follow in that
                // order; the leading 2 matches the 2 later passed to VerifyRPP.
                qi_Enum_list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PTx_T_term_nPRU_Rqst_Lx_0x139, -1);
                qi_Enum_list.Add(2);
                qi_Enum_list.Add(0x3A);
                qi_Enum_list.Add(0x12);
                ObjComm.StartTestCase_V_1_3(17, CoilType.PHONE_IN_COIL
                    , SectionID.SECTION_8, false, true, qi_Enum_list, false, -1, true, 0);

              

                ObjComm.Pol_UserInteractions(TestAction.PLACE_RESTING_ON_CHARGER, CoilType.PHONE_IN_COIL);
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_RESTING_FROM_CHARGER, CoilType.PHONE_IN_COIL);

                // Getupdatedmsgs is read only after this wait, which uses the one-minute delay and
                // the packets listed in AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10,
                    ObjComm.QITimingParameters._1_MinutesDelay,
                    ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Wraps the capture with the compliance subtest selection and coil type; this is
                // the helper ValidateTest takes at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_Selection_For_Compliance, CoilType.PHONE_IN_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId,null,false);
            return bReturn;
        }

        public bool ValidateTest()
        {
            bool bReturn = false;

            if (qIvalidationhelpers.Count > 0)
            {
                bReturn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return bReturn;
        }

        /// <summary>
        /// Checks in nested order: RP phase, RP packet, ANALOG_PING phase found from the RP phase's
        /// index, then the configuration packet. Where a lookup fails, only the sub-result for that
        /// step is added as INCONCLUSIVE, so fewer than three sub-results can be recorded.
        /// </summary>
        public bool ValidateTest(QITestResult qITest , QIvalidationhelper qIvalidationhelper)
        {
            bool bReturn = false;

            try
            {
                QITestResult primResult = new QITestResult("TD_8_2_17 : Verify RP/2 packet", 1);
                QITestResult terresult = new QITestResult("TD_8_2_17 : Measure T_terminate", 2);
                QITestResult CFGresult = new QITestResult("TD_8_2_17 : Verify Configuration Packet", 3);
                double refTime = 0.0;

                QIPhaseControl expected_rp_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.RPP, 0, 1, MsgType.NONE);
                if (expected_rp_phase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(expected_rp_phase, MsgType.RP_RP_WITH_PAYLOAD_1, 1);
                    if (Illegal_pkt != null)
                    {
                        // The 2 asks VerifyRPP to check the packet as RP/2; it sets primResult's
                        // starting outcome, which the payload and adjacency checks below then
                        // adjust.
                        ObjComm.objhelper.VerifyRPP(primResult, Illegal_pkt, 2);

                        //Verify configuration
                        QIPhaseControl Expected_CFGphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.ANALOG_PING, expected_rp_phase.index);
                        if (Expected_CFGphase != null)
                        {
                            QIMsg ExpectedCFG = ObjComm.objhelper.GetExpectedPacketfromPhase(Expected_CFGphase, MsgType.CFG_RP_CFG, 1);
                            if (ExpectedCFG != null)
                            {
                                //Validation for payload the RP/2
                                QIMsgElement pload_element = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.P_PTU_RP_1_Application_Level_Evnt_Req_0x143_payload);
                                // 14866 equals 0x3A12, the same value as the two bytes 0x3A and
                                // 0x12 appended in ExecuteTestcase, and it appears in hex in the
                                // description.
                                if (pload_element != null && pload_element.ParamValue == 14866)
                                {
                                    primResult.UpdateTestResult(TestResult.PASS);
                                    primResult.UpdateTestDesc("Tester sent RP data packet with payload as 0x" + pload_element.ParamValue.ToString("X"));
                                }
                                else
                                {
                                    // Set directly, as UpdateTestResult would keep the PASS from VerifyRPP.
                                    if (primResult.TestResult != TestResult.FAIL)
                                        primResult.TestResult = TestResult.INCONCLUSIVE;
                                    // If the payload element is missing, the null-conditional
                                    // yields nothing and the description ends with "0x".
                                    primResult.UpdateTestDesc("Tester sent RP data packet with payload as 0x" + pload_element?.ParamValue.ToString("X"));
                                }

                                // verifying the RP/2 is sent immediate next to CFG
                                QIMsg immedateRP = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, ExpectedCFG, true, MsgDecodedEnum.P_PTU_RESPONSE_COMMON_OpCode);
                                // When no message follows the configuration packet, immedateRP is
                                // null, the comparison is false, and the else branch marks
                                // primResult INCONCLUSIVE.
                                if (immedateRP?.msgType == Illegal_pkt.msgType)
                                {
                                    // The adjacency note replaces the description only on a PASS;
                                    // any other outcome keeps its own text.
                                    if (primResult.TestResult == TestResult.PASS)
                                    {
                                        primResult.UpdateTestResult(TestResult.PASS);
                                        primResult.UpdateTestDesc("RP packet is sent next immediate to CFG packet");
                                    }
                                    qITest.AddTest(primResult);
                                    // Safe to dereference because the comparison above only holds
                                    // for a non-null immedateRP; this ties the sub-result to that
                                    // packet's index and timing.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(primResult, immedateRP.GlobalPktIndex, immedateRP.dStartTime, immedateRP.dStopTime);
                                }
                                else
                                {
                                    primResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    primResult.UpdateTestDesc("RP packet is not sent next immediate to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(primResult);
                                }


                                //verifying the T_terminate is less than 28ms
                                AssersionMsg coilVol = (qIvalidationhelper.FWassersionMsgs).Find(x => (int)x.msgType == (int)MsgType.AVR_COIL_VOLTAGE && x.dStartTime > Illegal_pkt.dStartTime);
                                if (coilVol != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(terresult, coilVol, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    QIMsg Avr_detached = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.AVR_DETACHED && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (Avr_detached != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(terresult, Avr_detached, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        terresult.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        terresult.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                qITest.AddTest(terresult);

                                ObjComm.objhelper.VerifyConfigurationPacket(CFGresult, ExpectedCFG);
                                qITest.AddTest(CFGresult);
                            }
                            else
                            {
                                CFGresult.UpdateTestResult(TestResult.INCONCLUSIVE);
                                CFGresult.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(CFGresult);
                            }
                        }
                        else
                        {
                            CFGresult.UpdateTestResult(TestResult.INCONCLUSIVE);
                            CFGresult.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(CFGresult);
                        }
                    }
                    else
                    {
                        primResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                        primResult.UpdateTestDesc("Tester unable to send RP/2 packet");
                        qITest.AddTest(primResult);
                    }
                }
                else
                {
                    // Without an RP phase, the capture is judged as a whole into primResult, using
                    // the message length for RP_RP_WITH_PAYLOAD_1.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(primResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.RP_RP_WITH_PAYLOAD_1));
                    qITest.AddTest(primResult);
                }
            }
            catch (Exception ex)
            {
                // Only logs; sub-results added before the exception remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR,
                                            testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bReturn;
        }

        /// <summary>
        /// Two entries for waitforvalidMsgs, the configuration packet first and the RP packet
        /// second, both keyed on the common response opcode; the count of 2 matches the list size.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> smg_elements = new List<StatusMessageElement>();
            StatusMessageElement ele = new StatusMessageElement(AppFrameWork.MsgType.CFG_RP_CFG, false, 1, MsgDecodedEnum.P_PTU_RESPONSE_COMMON_OpCode);
            ele.strReceivedExpData = "Tester sent Configuration packet.";
            ele.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            smg_elements.Add(ele);

            StatusMessageElement ele1 = new StatusMessageElement(AppFrameWork.MsgType.RP_RP_WITH_PAYLOAD_1, false, 2, MsgDecodedEnum.P_PTU_RESPONSE_COMMON_OpCode);
            ele1.strReceivedExpData = "Tester sent RP data packet.";
            ele1.strNotreceivedExpData = "Tester yet to send RP data packet, please adjust the coil!";
            smg_elements.Add(ele1);

            StatusMessage stsmsg = new StatusMessage(smg_elements, 2);

            return stsmsg;
        }
    }
}
