/*
 * Runs one section 8 test case and grades the traffic it captures. ExecuteTestcase starts the
 * tester service and builds a start list from an enum code plus three bytes. It then starts test
 * 17 for the phone-in-coil setup, prompts the user to place and then remove the device, waits for
 * a configuration packet and an RP packet, and stores the capture in qIvalidationhelpers.
 * ValidateTest reads that capture and adds up to three sub-results to testCase.TestResultObject:
 * the RP/1 packet and its payload, the measured T_terminate, and the configuration packet.
 * ExecuteTestcase must therefore run before ValidateTest on the same instance.
 */
using System;
using AppFrameWork;
using Newtonsoft.Json.Linq;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase; the caller has to assign testCase before ExecuteTestcase or the
    /// parameterless ValidateTest, because both dereference it without a null check.
    /// </summary>
    class TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_009:iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase { get; set; } = null;
        public QI_TesterCommCfg ObjComm { get; set; } = null;
        /// <summary>
        /// Filled by ExecuteTestcase with at most one capture per call; ValidateTest only reads
        /// element 0, and an empty list makes the whole run INCONCLUSIVE.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get; set; } = null;
        public TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_009()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bReturn = false;
            ObjComm.Start_Service(testCase.TestId, null,false,223);
            // When the test is not selected, the service is still started and stopped but nothing
            // is captured, so the helper list stays empty and ValidateTest reports INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> qi_Enum_list = new List<byte>();
                // The list returned for the enum code replaces the empty one above; the bytes 1,
                // 0x3A and 0x12 are then appended in that order and passed as a whole to
                // StartTestCase_V_1_3 for test 17.
                qi_Enum_list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PTx_T_term_nPRU_Rqst_Lx_0x139, -1);
                qi_Enum_list.Add(1);
                qi_Enum_list.Add(0x3A);
                qi_Enum_list.Add(0x12);
                ObjComm.StartTestCase_V_1_3(17, CoilType.PHONE_IN_COIL
                   , SectionID.SECTION_8, false, true, qi_Enum_list, false, -1, true, 0);
                #region User Interaction 

                ObjComm.Pol_UserInteractions(TestAction.PLACE_RESTING_ON_CHARGER, CoilType.PHONE_IN_COIL);
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_RESTING_FROM_CHARGER, CoilType.PHONE_IN_COIL);

                #endregion

                // Waits, with the one-minute delay from the timing parameters, for the packets
                // listed in AddStatusMsgs; Getupdatedmsgs has to be read after this call so the
                // capture holds what arrived during the wait.
                ObjComm.waitforvalidMsgs(10,
                                         ObjComm.QITimingParameters._1_MinutesDelay,
                                         ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // This single helper, with the compliance subtest selection and coil type, is the
                // one ValidateTest later reads at index 0.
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
                bReturn = ValidateTest(testCase.TestResultObject,qIvalidationhelpers[0]);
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
        /// Works down a chain of lookups, each gated on the one before: the RP phase, the RP packet
        /// in it, an ANALOG_PING phase located from the RP phase's index, and the configuration
        /// packet in that phase. A missing link adds only the sub-result it concerns, as
        /// INCONCLUSIVE, so a run can end with one sub-result instead of three.
        /// </summary>
        public bool ValidateTest(QITestResult qITest , QIvalidationhelper qIvalidationhelper)
        {
            bool bReturn = false;
            try
            {
                QITestResult primResult = new QITestResult("TD_8_2_17 : Verify RP/1 packet", 1);
                QITestResult terresult = new QITestResult("TD_8_2_17 : Measure T_terminate", 2);
                QITestResult CFGresult = new QITestResult("TD_8_2_17 : Verify Configuration Packet", 3);
                double refTime = 0.0;

                QIPhaseControl expected_rp_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.RPP, 0, 1, MsgType.NONE);
                if (expected_rp_phase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(expected_rp_phase, MsgType.RP_RP_WITH_PAYLOAD_1, 1);
                    if (Illegal_pkt != null)
                    {
                        ObjComm.objhelper.VerifyRPP(primResult, Illegal_pkt, 1);

                        //Verify configuration
                        QIPhaseControl Expected_CFGphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.ANALOG_PING, expected_rp_phase.index);
                        if (Expected_CFGphase != null)
                        {
                            QIMsg ExpectedCFG = ObjComm.objhelper.GetExpectedPacketfromPhase(Expected_CFGphase, MsgType.CFG_RP_CFG, 1);
                            if (ExpectedCFG != null)
                            {
                                //Validation for payload the RP/1
                                QIMsgElement pload_element = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.P_PTU_RP_1_Application_Level_Evnt_Req_0x143_payload);
                                // The expected payload 14866 is 0x3A12, which matches the bytes
                                // 0x3A and 0x12 appended to the start list in ExecuteTestcase; the
                                // description prints it in hex as "0x3A12".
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
                                    // When no payload element was decoded, the null-conditional
                                    // yields no value, so the description ends with a bare "0x".
                                    primResult.UpdateTestDesc("Tester sent RP data packet with payload as 0x" + pload_element?.ParamValue.ToString("X"));
                                }

                                // verifying the RP/1 is sent immediate next to CFG
                                QIMsg immedateRP = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, ExpectedCFG, true, MsgDecodedEnum.P_PTU_RESPONSE_COMMON_OpCode);
                                // A null immedateRP makes the left side null, which never equals
                                // the packet's type, so a missing follower lands in the
                                // INCONCLUSIVE branch.
                                if (immedateRP?.msgType == Illegal_pkt.msgType)
                                {
                                    // Only a PASS gets its description replaced with the adjacency
                                    // note; any other outcome is added as it stands.
                                    if (primResult.TestResult == TestResult.PASS)
                                    {
                                        primResult.UpdateTestResult(TestResult.PASS);
                                        primResult.UpdateTestDesc("RP packet is sent next immediate to CFG packet");
                                    }
                                    qITest.AddTest(primResult);
                                    // immedateRP cannot be null here because the type comparison
                                    // succeeded; the sub-result is linked to its global index and
                                    // its start and stop times.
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
                        primResult.UpdateTestDesc("Tester unable to send RP/1 packet");
                        qITest.AddTest(primResult);
                    }
                }
                else
                {
                    // Without any RP phase, primResult is graded from the whole capture, given the
                    // message length of RP_RP_WITH_PAYLOAD_1.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(primResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.RP_RP_WITH_PAYLOAD_1));
                    qITest.AddTest(primResult);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged with the test ID; sub-results already added to
                // qITest stay, and later ones are skipped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR,
                                            testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bReturn;
        }

        /// <summary>
        /// Lists the packets that waitforvalidMsgs waits for: the configuration packet as entry 1
        /// and the RP packet as entry 2. Each is keyed on the common response opcode and carries
        /// text for the received and not-yet-received cases, and the 2 passed to StatusMessage
        /// equals the number of entries.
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
